using System.Windows;

namespace ZaltaRo.Agent.Services.Notification
{
    /// <summary>Shows notifications as message boxes, over the main window when it is shown, on the UI thread.</summary>
    public sealed class NotificationService : INotificationService
    {
        public void ShowError(string message) => Show(message, NotificationType.Error);
        public void ShowWarning(string message) => Show(message, NotificationType.Warning);
        public void ShowInfo(string message) => Show(message, NotificationType.Info);
        public void ShowSuccess(string message) => Show(message, NotificationType.Success);

        public void Show(string message, NotificationType type)
        {
            var image = type switch
            {
                NotificationType.Error => MessageBoxImage.Error,
                NotificationType.Warning => MessageBoxImage.Warning,
                _ => MessageBoxImage.Information,
            };
            // A hidden main window (the agent runs in the background) cannot own the box.
            Application.Current.Dispatcher.Invoke(() => _ = Application.Current.MainWindow is { IsVisible: true } owner
                ? MessageBox.Show(owner, message, "Агент ZaltaRo", MessageBoxButton.OK, image)
                : MessageBox.Show(message, "Агент ZaltaRo", MessageBoxButton.OK, image));
        }
    }
}
