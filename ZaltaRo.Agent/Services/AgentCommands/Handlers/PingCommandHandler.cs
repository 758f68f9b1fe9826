/*
 * Replies to a ping at once with the agent's current UTC clock and the request's Echo value passed
 * back unchanged.
 */
using ZaltaRo.Contracts.AgentCommands;
using ZaltaRo.Contracts.AgentCommands.Commands.Ping;

namespace ZaltaRo.Agent.Services.AgentCommands.Handlers
{
    /// <summary>Answers with the agent's UTC time and the text it was sent.</summary>
    public sealed class PingCommandHandler : AgentCommandHandler<PingRequest>
    {
        public override string CommandName => AgentCommandNames.Ping;

        /// <summary>
        /// DateTime.UtcNow is read when the handler runs, after the payload has been parsed, not
        /// when the command was sent.
        /// </summary>
        protected override Task<AgentCommandResult> ExecuteAsync(PingRequest request, Func<AgentCommandResult, Task>? progressCallback, CancellationToken cancellationToken) =>
            Task.FromResult(Completed(new PingResponse { ServerTimeUtc = DateTime.UtcNow, Echo = request.Echo }));
    }
}
