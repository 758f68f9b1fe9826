/*
 * Accepts or rejects a remote request to print a membrane and runs accepted prints in the
 * background. A request is checked in this order: a positive membrane id, then a saved plotter,
 * then no print already running in either the status store or the print session. The first failing
 * check returns its reason code and message. An accepted print is marked in the store under a
 * lock, announced to the print session, and handed to a background task that mirrors each phase
 * and the final result into both.
 */
using Microsoft.Extensions.Logging;
using ZaltaRo.Agent.Services.ApplicationStatus;
using ZaltaRo.Contracts.AgentCommands.Commands.PrintLecaloFile;

namespace ZaltaRo.Agent.Services.Plotter
{
    /// <summary>
    /// Checks a print request (membrane, saved plotter, no print running), then runs the print in
    /// the background and records its phases in the status store.
    /// </summary>
    public sealed class PlotterPrintOrchestrator : IPlotterPrintOrchestrator
    {
        public const string InvalidMembrane = "InvalidMembrane";
        public const string NoPlotter = "NoPlotter";
        public const string AlreadyPrinting = "AlreadyPrinting";

        private readonly IPlotterPrintService _printService;
        private readonly IPlotterPrintStatusStore _store;
        private readonly IPrintSessionStateService _printSession;
        private readonly IApplicationStatusService _applicationStatus;
        private readonly ILogger<PlotterPrintOrchestrator> _logger;
        /// <summary>
        /// Guards the check and the start of the store together, so two requests arriving at once
        /// cannot both find no print running.
        /// </summary>
        private readonly object _gate = new();

        public PlotterPrintOrchestrator(IPlotterPrintService printService, IPlotterPrintStatusStore store, IPrintSessionStateService printSession,
            IApplicationStatusService applicationStatus, ILogger<PlotterPrintOrchestrator> logger)
        {
            _printService = printService;
            _store = store;
            _printSession = printSession;
            _applicationStatus = applicationStatus;
            _logger = logger;
        }

        public async Task<PrintValidationResult> ValidateAndStartPrintAsync(PrintLecaloFileRequest request, CancellationToken cancellationToken = default)
        {
            if (request.MembraneId <= 0)
                return PrintValidationResult.Rejected(InvalidMembrane, "Лимбус не указан.");
            // This await comes before the lock because await is not allowed inside a lock
            // statement.
            if (!await _printService.HasSavedBluetoothDeviceAsync(cancellationToken))
                return PrintValidationResult.Rejected(NoPlotter, "Устройство не сопряжено.");
            lock (_gate)
            {
                if (_store.Current.IsPrinting || _printSession.IsPrinting)
                    return PrintValidationResult.Rejected(AlreadyPrinting, "Печать уже идёт.");
                _store.Start(request.MembraneId);
            }

            _printSession.Start("remote", $"Лимбус {request.MembraneId}");
            // Not awaited: the caller gets Started at once, and PrintAsync catches the print's
            // exceptions itself.
            _ = Task.Run(() => PrintAsync(request));
            return PrintValidationResult.Started;
        }

        public PrintStatusSnapshot GetStatus() => _store.Current;

        private async Task PrintAsync(PrintLecaloFileRequest request)
        {
            // Attached for this print only and detached in finally, whatever the outcome.
            void OnPhase(PrintPhase phase)
            {
                _store.Update(phase);
                _printSession.UpdatePhase(phase);
            }

            _printService.PrintPhaseChanged += OnPhase;
            _applicationStatus.SetBusy();
            try
            {
                // No cancellation token is passed, so the print runs with the default token until
                // the service returns or throws.
                var (success, error, deviceName) = await _printService.PrintLecaloFileAsync(request.MembraneId, request.MaterialId, request.CutTypeId,
                    request.RotationDegrees, request.MirrorX, request.MirrorY, request.ExchangeXY, request.CenterOnSheet);
                _store.Complete(success, error, deviceName);
                _printSession.Complete(success, error, deviceName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Remote print of membrane {MembraneId} failed", request.MembraneId);
                _store.Complete(false, ex.Message, null);
                _printSession.Complete(false, ex.Message, null);
            }
            finally
            {
                _printService.PrintPhaseChanged -= OnPhase;
                _applicationStatus.SetReady();
            }
        }
    }
}
