/*
 * Base for command handlers that work on a typed request instead of the raw message. The public
 * ExecuteAsync converts the message payload with ReadPayload and passes the request, callback and
 * token to the typed ExecuteAsync. Subclasses supply the command name and the typed work, and can
 * use Completed for a plain successful final result.
 */
using System.Text.Json;
using ZaltaRo.Contracts.AgentCommands;

namespace ZaltaRo.Agent.Services.AgentCommands.Handlers
{
    /// <summary>A handler whose payload is read as the command's request type.</summary>
    public abstract class AgentCommandHandler<TRequest> : IAgentCommandHandler where TRequest : new()
    {
        /// <summary>
        /// Web defaults: camelCase property names, case-insensitive matching and numbers accepted
        /// from JSON strings, so a payload such as {"echo":"hi"} fills a property named Echo.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new(JsonSerializerDefaults.Web);

        public abstract string CommandName { get; }

        public Task<AgentCommandResult> ExecuteAsync(AgentCommandMessage message, Func<AgentCommandResult, Task>? progressCallback = null,
            CancellationToken cancellationToken = default) =>
            ExecuteAsync(ReadPayload(message.Payload), progressCallback, cancellationToken);

        protected abstract Task<AgentCommandResult> ExecuteAsync(TRequest request, Func<AgentCommandResult, Task>? progressCallback,
            CancellationToken cancellationToken);

        protected static AgentCommandResult Completed(object data) =>
            new() { IsFinal = true, Success = true, ExecutionStatus = AgentCommandExecutionStatus.Completed, Data = data };

        /// <summary>The payload arrives as JSON from the hub (or as the request itself); none gives a new request.</summary>
        private static TRequest ReadPayload(object? payload) => payload switch
        {
            null => new TRequest(),
            TRequest request => request,
            JsonElement { ValueKind: JsonValueKind.Null or JsonValueKind.Undefined } => new TRequest(),
            JsonElement json => json.Deserialize<TRequest>(JsonOptions) ?? new TRequest(),
            _ => JsonSerializer.SerializeToElement(payload, JsonOptions).Deserialize<TRequest>(JsonOptions) ?? new TRequest(),
        };
    }
}
