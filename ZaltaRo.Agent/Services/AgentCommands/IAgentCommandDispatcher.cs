/*
 * Declares asynchronous routing of an agent command message to a result, with an optional awaited
 * callback that receives intermediate results and a cancellation token.
 */
using ZaltaRo.Contracts.AgentCommands;

namespace ZaltaRo.Agent.Services.AgentCommands
{
    public interface IAgentCommandDispatcher
    {
        Task<AgentCommandResult> DispatchAsync(
            AgentCommandMessage message,
            Func<AgentCommandResult, Task>? progressCallback = null,
            CancellationToken cancellationToken = default);
    }
}
