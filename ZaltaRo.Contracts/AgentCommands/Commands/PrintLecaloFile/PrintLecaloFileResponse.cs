/*
 * Result of a print request: a success flag, an optional error message and a device name.
 */
namespace ZaltaRo.Contracts.AgentCommands.Commands.PrintLecaloFile
{
    public class PrintLecaloFileResponse
    {
        public bool Success { get; set; }
        public string? ErrorMessage { get; set; }
        public string? DeviceName { get; set; }
    }
}
