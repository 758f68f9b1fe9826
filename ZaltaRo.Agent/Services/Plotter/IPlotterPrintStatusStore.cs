/*
 * Holds a current PrintStatusSnapshot changed through Start with a membrane id, per-phase Update
 * calls and Complete.
 */
namespace ZaltaRo.Agent.Services.Plotter
{
    public interface IPlotterPrintStatusStore
    {
        PrintStatusSnapshot Current { get; }
        void Update(PrintPhase phase, bool? success = null, string? errorMessage = null, string? deviceName = null);
        void Start(int membraneId);
        void Complete(bool success, string? errorMessage, string? deviceName);
    }
}
