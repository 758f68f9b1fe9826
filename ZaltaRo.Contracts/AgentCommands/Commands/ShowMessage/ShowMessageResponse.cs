/*
 * Tells whether the requested message was shown.
 */
namespace ZaltaRo.Contracts.AgentCommands.Commands.ShowMessage
{
    public class ShowMessageResponse
    {
        public bool Shown { get; set; }
    }
}
