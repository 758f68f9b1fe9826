/*
 * Holds the agent's single current state and derives a user-facing text from it. Every change goes
 * through one of the Set… methods. Each stores the kind and an optional message and raises change
 * notifications for Message, Status and DisplayText. A fresh instance reports Connecting.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ZaltaRo.Agent.Services.ApplicationStatus
{
    /// <summary>The one current status of the agent; raises PropertyChanged for each of its values.</summary>
    public sealed class ApplicationStatusService : ObservableObject, IApplicationStatusService
    {
        private ApplicationStatusKind _status = ApplicationStatusKind.Connecting;
        private string? _message;

        public ApplicationStatusKind Status => _status;
        public string? Message => _message;

        /// <summary>
        /// The message is shown only for PlotterUnavailable and Error, and only when not blank:
        /// SetError("timeout") appends ": timeout" to the error text, while SetError("  ") gives
        /// the bare text. The discard arm covers Connecting and any other value.
        /// </summary>
        public string? DisplayText => _status switch
        {
            ApplicationStatusKind.Ready => "Готов",
            ApplicationStatusKind.Busy => "Печать…",
            ApplicationStatusKind.NoPlotter => "Плоттер не выбран",
            ApplicationStatusKind.PlotterUnavailable => string.IsNullOrWhiteSpace(_message) ? "Плоттер недоступен" : $"Плоттер недоступен: {_message}",
            ApplicationStatusKind.Error => string.IsNullOrWhiteSpace(_message) ? "Ошибка" : $"Ошибка: {_message}",
            ApplicationStatusKind.Unauthenticated => "Вход не выполнен",
            _ => "Подключение…",
        };

        public void SetReady() => Set(ApplicationStatusKind.Ready);
        public void SetBusy() => Set(ApplicationStatusKind.Busy);
        public void SetNoPlotter() => Set(ApplicationStatusKind.NoPlotter);
        public void SetPlotterUnavailable(string? message = null) => Set(ApplicationStatusKind.PlotterUnavailable, message);
        public void SetError(string? message = null) => Set(ApplicationStatusKind.Error, message);
        public void SetUnauthenticated() => Set(ApplicationStatusKind.Unauthenticated);
        public void SetConnecting() => Set(ApplicationStatusKind.Connecting);

        /// <summary>
        /// Every call overwrites the message, so setters that take none clear any earlier text. The
        /// notifications are raised even when nothing changed, message first, then status and the
        /// derived text.
        /// </summary>
        private void Set(ApplicationStatusKind status, string? message = null)
        {
            _message = message;
            OnPropertyChanged(nameof(Message));
            _status = status;
            OnPropertyChanged(nameof(Status));
            OnPropertyChanged(nameof(DisplayText));
        }
    }
}
