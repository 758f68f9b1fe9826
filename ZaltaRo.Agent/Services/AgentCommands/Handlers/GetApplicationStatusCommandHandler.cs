/*
 * Answers the status query from the application status service's current kind, message and display
 * text; the request, progress callback and token are not used.
 */
using ZaltaRo.Agent.Services.ApplicationStatus;
using ZaltaRo.Contracts.AgentCommands;
using ZaltaRo.Contracts.AgentCommands.Commands.GetApplicationStatus;

namespace ZaltaRo.Agent.Services.AgentCommands.Handlers
{
    /// <summary>Answers with the agent's current application status.</summary>
    public sealed class GetApplicationStatusCommandHandler : AgentCommandHandler<GetApplicationStatusRequest>
    {
        private readonly IApplicationStatusService _status;

        public GetApplicationStatusCommandHandler(IApplicationStatusService status) => _status = status;

        public override string CommandName => AgentCommandNames.GetApplicationStatus;

        /// <summary>
        /// Completes synchronously. The kind is sent as its enum name, and a null message or
        /// display text is sent as an empty string, so neither is ever null in the response.
        /// </summary>
        protected override Task<AgentCommandResult> ExecuteAsync(GetApplicationStatusRequest request, Func<AgentCommandResult, Task>? progressCallback, CancellationToken cancellationToken) =>
            Task.FromResult(Completed(new GetApplicationStatusResponse
            {
                Status = _status.Status.ToString(),
                Message = _status.Message ?? string.Empty,
                DisplayText = _status.DisplayText ?? string.Empty,
            }));
    }
}
