/*
 * Runs a print command: the orchestrator validates and starts the print, then its status is polled
 * until printing stops. A refused start returns at once as CannotPrint, with the orchestrator's
 * reason code and message. While printing, each change of phase is sent as a non-final progress
 * result. The last status read decides whether the final result is Completed or Failed, and
 * supplies its phase, error and device name.
 */
using ZaltaRo.Agent.Services.Plotter;
using ZaltaRo.Contracts.AgentCommands;
using ZaltaRo.Contracts.AgentCommands.Commands.PrintLecaloFile;

namespace ZaltaRo.Agent.Services.AgentCommands.Handlers
{
    /// <summary>
    /// Starts the print through the orchestrator: a rejected request answers CannotPrint; otherwise
    /// each new phase is reported as progress until the print ends as Completed or Failed.
    /// </summary>
    public sealed class PrintLecaloFileCommandHandler : AgentCommandHandler<PrintLecaloFileRequest>
    {
        /// <summary>
        /// Status is polled rather than pushed; with 250 ms between reads, a phase that starts and
        /// ends between two reads is never seen.
        /// </summary>
        private static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(250);
        private readonly IPlotterPrintOrchestrator _orchestrator;

        public PrintLecaloFileCommandHandler(IPlotterPrintOrchestrator orchestrator) => _orchestrator = orchestrator;

        public override string CommandName => AgentCommandNames.PrintLecaloFile;

        protected override async Task<AgentCommandResult> ExecuteAsync(PrintLecaloFileRequest request, Func<AgentCommandResult, Task>? progressCallback, CancellationToken cancellationToken)
        {
            var validation = await _orchestrator.ValidateAndStartPrintAsync(request, cancellationToken);
            if (!validation.IsValid)
            {
                return new AgentCommandResult
                {
                    IsFinal = true, Success = false, ExecutionStatus = AgentCommandExecutionStatus.CannotPrint,
                    ReasonCode = validation.ReasonCode, ErrorMessage = validation.ErrorMessage,
                    Data = new PrintLecaloFileResponse { Success = false, ErrorMessage = validation.ErrorMessage },
                };
            }

            // Last phase sent, so a phase repeated over several polls is reported once; it only
            // advances when a callback exists.
            PrintPhase? reported = null;
            var status = _orchestrator.GetStatus();
            while (true)
            {
                // Checked before the IsPrinting test so the phase of the first read, and of the
                // read that ends the loop, is still reported. Example: reads with phases A, A, B,
                // then B with IsPrinting false, send progress for A and B only.
                if (status.Phase is { } phase && phase != reported && progressCallback != null)
                {
                    reported = phase;
                    await progressCallback(new AgentCommandResult
                        { IsFinal = false, Success = true, ExecutionStatus = AgentCommandExecutionStatus.Progress, Phase = phase.ToString() });
                }
                if (!status.IsPrinting) break;
                // Cancelling the token makes this delay throw, so the handler ends without a final
                // result and the dispatcher lets the exception through.
                await Task.Delay(PollInterval, cancellationToken);
                status = _orchestrator.GetStatus();
            }

            // A null Success counts as failure, just like false.
            bool success = status.Success == true;
            return new AgentCommandResult
            {
                IsFinal = true,
                Success = success,
                ExecutionStatus = success ? AgentCommandExecutionStatus.Completed : AgentCommandExecutionStatus.Failed,
                Phase = status.Phase?.ToString(),
                ErrorMessage = status.ErrorMessage,
                Data = new PrintLecaloFileResponse { Success = success, ErrorMessage = status.ErrorMessage, DeviceName = status.DeviceName },
            };
        }
    }
}
