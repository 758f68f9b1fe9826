/*
 * Ping reply carrying a UTC timestamp and an optional echoed string.
 */
namespace ZaltaRo.Contracts.AgentCommands.Commands.Ping
{
    public class PingResponse
    {
        public DateTime ServerTimeUtc { get; set; }
        public string? Echo { get; set; }
    }
}
