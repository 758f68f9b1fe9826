/*
 * Routes an incoming agent command to the handler registered under its exact name and returns one
 * final result. Handlers are indexed once, at construction. DispatchAsync looks the name up and
 * runs the handler, wrapping its progress callback so each progress result carries the command's
 * id. It stamps that id on the final result too. A missing handler or a handler exception becomes
 * a failed final result, while cancellation passes through to the caller.
 */
using Microsoft.Extensions.Logging;
using ZaltaRo.Contracts.AgentCommands;

namespace ZaltaRo.Agent.Services.AgentCommands
{
    /// <summary>
    /// Hands each command to the handler of its name; every result it passes on carries the
    /// command's id. An unknown name or a handler that throws gives a failed final result.
    /// </summary>
    public sealed class AgentCommandDispatcher : IAgentCommandDispatcher
    {
        private readonly IReadOnlyDictionary<string, IAgentCommandHandler> _handlers;
        private readonly ILogger<AgentCommandDispatcher> _logger;

        public AgentCommandDispatcher(IEnumerable<IAgentCommandHandler> handlers, ILogger<AgentCommandDispatcher> logger)
        {
            // Ordinal keys make lookups case-sensitive, so names that differ only in case are
            // different commands; two handlers reporting the same name make ToDictionary throw
            // here.
            _handlers = handlers.ToDictionary(h => h.CommandName, StringComparer.Ordinal);
            _logger = logger;
        }

        public async Task<AgentCommandResult> DispatchAsync(AgentCommandMessage message, Func<AgentCommandResult, Task>? progressCallback = null,
            CancellationToken cancellationToken = default)
        {
            AgentCommandResult result;
            if (!_handlers.TryGetValue(message.CommandName, out var handler))
            {
                result = Failed($"Неизвестная команда «{message.CommandName}».");
            }
            else
            {
                // Only exceptions other than OperationCanceledException are turned into a failed
                // result; a cancellation propagates out of DispatchAsync unchanged.
                try
                {
                    // The wrapper is built only when a callback was given, so otherwise the
                    // handler receives null and can skip progress; the wrapper overwrites the
                    // progress object's own CommandId before forwarding it.
                    result = await handler.ExecuteAsync(message, progressCallback == null ? null : progress =>
                    {
                        progress.CommandId = message.CommandId;
                        return progressCallback(progress);
                    }, cancellationToken);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    _logger.LogError(ex, "Command {CommandName} ({CommandId}) failed", message.CommandName, message.CommandId);
                    result = Failed(ex.Message);
                }
            }
            // Set after either branch, so handler results and failures alike carry the command's
            // id even when the handler left it empty.
            result.CommandId = message.CommandId;
            return result;
        }

        private static AgentCommandResult Failed(string error) =>
            new() { IsFinal = true, Success = false, ExecutionStatus = AgentCommandExecutionStatus.Failed, ErrorMessage = error };
    }
}
