/*
 * Declares validating and starting a print from a PrintLecaloFileRequest, and reading a print
 * status snapshot synchronously.
 */
using ZaltaRo.Contracts.AgentCommands.Commands.PrintLecaloFile;

namespace ZaltaRo.Agent.Services.Plotter
{
    public interface IPlotterPrintOrchestrator
    {
        Task<PrintValidationResult> ValidateAndStartPrintAsync(PrintLecaloFileRequest request, CancellationToken cancellationToken = default);

        PrintStatusSnapshot GetStatus();
    }
}
