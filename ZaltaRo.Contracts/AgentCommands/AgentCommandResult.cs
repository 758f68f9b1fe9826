/*
 * Reports a command's outcome keyed by CommandId. A new instance defaults to a final, completed
 * result whose Success stays false until set; phase, reason code, data and error message are
 * optional.
 */
namespace ZaltaRo.Contracts.AgentCommands
{
    public class AgentCommandResult
    {
        public string CommandId { get; set; } = string.Empty;

        public bool IsFinal { get; set; } = true;

        public bool Success { get; set; }

        public AgentCommandExecutionStatus ExecutionStatus { get; set; } = AgentCommandExecutionStatus.Completed;

        public string? Phase { get; set; }

        public string? ReasonCode { get; set; }

        public object? Data { get; set; }

        public string? ErrorMessage { get; set; }
    }
}
