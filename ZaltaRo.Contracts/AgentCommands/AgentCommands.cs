/*
 * Holds one shared typed descriptor per listed agent command, each built from a name constant.
 * Callers refer to Ping, ShowMessage and GetApplicationStatus with their request and response
 * types fixed. Because AgentCommand's constructor is internal, other assemblies cannot create
 * further descriptors.
 */
using ZaltaRo.Contracts.AgentCommands.Commands.Ping;
using ZaltaRo.Contracts.AgentCommands.Commands.GetApplicationStatus;
using ZaltaRo.Contracts.AgentCommands.Commands.ShowMessage;

namespace ZaltaRo.Contracts.AgentCommands
{
    public static class AgentCommands
    {
        public static readonly AgentCommand<PingRequest, PingResponse> Ping =
            new (AgentCommandNames.Ping);

        public static readonly AgentCommand<ShowMessageRequest, ShowMessageResponse> ShowMessage =
            new (AgentCommandNames.ShowMessage);

        public static readonly AgentCommand<GetApplicationStatusRequest, GetApplicationStatusResponse> GetApplicationStatus =
            new (AgentCommandNames.GetApplicationStatus);
    }
}
