using System.Windows;

namespace ZaltaRo.Agent.Services.Notification
{
    /// <summary>Shows notifications as message boxes over the main window, on the UI thread.</summary>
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
            Application.Current.Dispatcher.Invoke(() =>
                MessageBox.Show(Application.Current.MainWindow!, message, "ZaltaRo Agent", MessageBoxButton.OK, image));
        }
    }
}
