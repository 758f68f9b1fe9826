/*
 * Carries a command to an agent as an id, a name and an untyped, nullable payload.
 */
namespace ZaltaRo.Contracts.AgentCommands
{
    public class AgentCommandMessage
    {
        public string CommandId { get; set; } = string.Empty;
        public string CommandName { get; set; } = string.Empty;
        public object? Payload { get; set; }
    }
}
