/*
 * Declares a handler identified by a command name, whose ExecuteAsync takes the same message,
 * callback and token and returns the same result type as DispatchAsync.
 */
using ZaltaRo.Contracts.AgentCommands;

namespace ZaltaRo.Agent.Services.AgentCommands
{
    public interface IAgentCommandHandler
    {
        string CommandName { get; }

        Task<AgentCommandResult> ExecuteAsync(
            AgentCommandMessage message,
            Func<AgentCommandResult, Task>? progressCallback = null,
            CancellationToken cancellationToken = default);
    }
}
