/*
 * Holds an agent's application status as a status value, display text and message. Message has no
 * initializer, so it starts as null, while Status and DisplayText start as empty strings.
 */
namespace ZaltaRo.Contracts.AgentCommands.Commands.GetApplicationStatus
{
    /// <summary>
    /// Ответ на команду <see cref="AgentCommands.GetApplicationStatus"/>.
    /// </summary>
    public class GetApplicationStatusResponse
    {
        public string Message { get; set; }
        
        public string Status { get; set; } = string.Empty;

        public string DisplayText { get; set; } = string.Empty;
    }
}
