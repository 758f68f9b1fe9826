/*
 * Declares user notifications of four types, with one shortcut method per type plus a general Show
 * that takes the type as a parameter.
 */
namespace ZaltaRo.Agent.Services.Notification
{
    public interface INotificationService
    {
        void ShowError(string message);
        void ShowWarning(string message);
        void ShowInfo(string message);
        void ShowSuccess(string message);
        void Show(string message, NotificationType type);
    }

    public enum NotificationType
    {
        Error,
        Warning,
        Info,
        Success
    }
}
