/*
 * Holds the latest print snapshot as one immutable record, and each call replaces it whole; the
 * field is volatile, so readers on other threads see the newest record.
 */
namespace ZaltaRo.Agent.Services.Plotter
{
    /// <summary>The current (or last) print, kept in memory.</summary>
    public sealed class PlotterPrintStatusStore : IPlotterPrintStatusStore
    {
        private volatile PrintStatusSnapshot _current = PrintStatusSnapshot.Idle;

        public PrintStatusSnapshot Current => _current;

        public void Start(int membraneId) => _current = new PrintStatusSnapshot(true, membraneId, PrintPhase.Connecting, null, null, null);

        /// <summary>
        /// Null arguments keep the previous values, so an update that passes only a phase changes
        /// just the phase.
        /// </summary>
        public void Update(PrintPhase phase, bool? success = null, string? errorMessage = null, string? deviceName = null) =>
            _current = _current with
            {
                Phase = phase,
                Success = success ?? _current.Success,
                ErrorMessage = errorMessage ?? _current.ErrorMessage,
                DeviceName = deviceName ?? _current.DeviceName,
            };

        /// <summary>
        /// A Timeout or Failed phase already set stays; otherwise success gives Completed and
        /// failure gives Failed. For example, Timeout followed by Complete(false) keeps Timeout.
        /// </summary>
        public void Complete(bool success, string? errorMessage, string? deviceName) =>
            _current = _current with
            {
                IsPrinting = false,
                Phase = _current.Phase is PrintPhase.Failed or PrintPhase.Timeout ? _current.Phase : success ? PrintPhase.Completed : PrintPhase.Failed,
                Success = success,
                ErrorMessage = errorMessage,
                DeviceName = deviceName,
            };
    }
}
