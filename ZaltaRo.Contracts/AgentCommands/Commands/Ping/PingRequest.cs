/*
 * Ping command input with an optional Echo string.
 */
namespace ZaltaRo.Contracts.AgentCommands.Commands.Ping
{
    public class PingRequest
    {
        public string? Echo { get; set; }
    }
}
