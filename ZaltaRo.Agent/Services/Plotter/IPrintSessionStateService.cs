/*
 * Exposes print session state for WPF binding through property change notifications: a printing
 * flag, status and result texts, and a result Brush. Start, phase updates, progress text,
 * Complete, CannotPrint and ResetToIdle change it.
 */
using System.ComponentModel;
using System.Windows.Media;


namespace ZaltaRo.Agent.Services.Plotter
{
    public interface IPrintSessionStateService : INotifyPropertyChanged
    {
        bool IsPrinting { get; }
        string PrintStatusText { get; }
        string PrintResultText { get; }
        Brush PrintResultBrush { get; }
        void Start(string source, string? details = null);
        void UpdatePhase(PrintPhase phase);
        void SetProgressText(string text);
        void Complete(bool success, string? errorMessage, string? deviceName);
        void CannotPrint(string message);
        void ResetToIdle();
    }
}
