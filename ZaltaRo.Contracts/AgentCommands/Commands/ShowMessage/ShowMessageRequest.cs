namespace ZaltaRo.Contracts.AgentCommands.Commands.ShowMessage
{
    /// <summary>
    /// The text the agent shows, with an optional title.
    /// </summary>
    public class ShowMessageRequest
    {
        public string? Title { get; set; }
        public string Message { get; set; } = string.Empty;
    }
}
