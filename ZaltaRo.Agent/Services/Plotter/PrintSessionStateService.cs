/*
 * Holds the print state that the print pages and the status window bind to, and changes it only on
 * the UI thread. Start and CannotPrint show the status window, UpdatePhase and SetProgressText
 * rewrite the status text, Complete sets the outcome text and colour, and ResetToIdle clears
 * everything and drops the window reference.
 */
using System.Windows;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;

namespace ZaltaRo.Agent.Services.Plotter
{
    /// <summary>
    /// The print in progress, shared by the print pages and the hub; shows PrintStatusWindow while a
    /// print runs and keeps it open with the result afterwards.
    /// </summary>
    public sealed partial class PrintSessionStateService : ObservableObject, IPrintSessionStateService
    {
        /// <summary>
        /// The ObservableProperty attribute generates the public IsPrinting, PrintStatusText,
        /// PrintResultText and PrintResultBrush properties with change notification.
        /// </summary>
        [ObservableProperty] private bool _isPrinting;
        [ObservableProperty] private string _printStatusText = string.Empty;
        [ObservableProperty] private string _printResultText = string.Empty;
        [ObservableProperty] private Brush _printResultBrush = Brushes.Gray;
        private PrintStatusWindow? _window;

        public void Start(string source, string? details = null) => OnUi(() =>
        {
            IsPrinting = true;
            PrintStatusText = "Подключение…";
            PrintResultText = details ?? source;
            PrintResultBrush = Brushes.Gray;
            ShowWindow();
        });

        /// <summary>
        /// Any phase without its own case, Timeout among them, falls to the default text.
        /// </summary>
        public void UpdatePhase(PrintPhase phase) => OnUi(() => PrintStatusText = phase switch
        {
            PrintPhase.Connecting => "Подключение…",
            PrintPhase.RequestingData => "Запрос данных…",
            PrintPhase.Sending => "Отправка…",
            PrintPhase.AckReceived => "ACK получен",
            PrintPhase.Cutting => "Вырезание…",
            PrintPhase.Completed => "Готово",
            PrintPhase.Failed => "Ошибка",
            _ => "Таймаут",
        });

        public void SetProgressText(string text) => OnUi(() => PrintStatusText = text);

        public void Complete(bool success, string? errorMessage, string? deviceName) => OnUi(() =>
        {
            IsPrinting = false;
            // This replaces any phase text, so a print that timed out ends showing the error text;
            // the result text gets the device name on success or the error message on failure.
            PrintStatusText = success ? "Готово" : "Ошибка";
            PrintResultText = success ? deviceName ?? string.Empty : errorMessage ?? "Неизвестная ошибка";
            PrintResultBrush = success ? Brushes.Green : Brushes.Red;
        });

        public void CannotPrint(string message) => OnUi(() =>
        {
            IsPrinting = false;
            PrintStatusText = "Печать невозможна";
            PrintResultText = message;
            PrintResultBrush = Brushes.Red;
            ShowWindow();
        });

        public void ResetToIdle() => OnUi(() =>
        {
            IsPrinting = false;
            PrintStatusText = PrintResultText = string.Empty;
            PrintResultBrush = Brushes.Gray;
            // Only the reference is dropped and the window is not closed; the next ShowWindow asks
            // the container again.
            _window = null;
        });

        private void ShowWindow()
        {
            // The same window is reused until ResetToIdle, so Start and CannotPrint show and
            // activate that one window.
            _window ??= App.Host.Services.GetRequiredService<PrintStatusWindow>();
            _window.Show();
            _window.Activate();
        }

        /// <summary>
        /// Dispatcher.Invoke blocks until the action has run on the UI thread, so background print
        /// code sees the change made when the call returns.
        /// </summary>
        private static void OnUi(Action action) => Application.Current.Dispatcher.Invoke(action);
    }
}
