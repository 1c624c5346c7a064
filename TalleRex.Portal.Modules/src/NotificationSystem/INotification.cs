/*
 * Get returns a NotificationResult; NotificationType holds four levels, Info being 0.
 */
namespace TalleRex.Portal.NotificationSystem
{
    public interface INotification
    {
        NotificationResult Get();
    }

    public enum NotificationType
    {
        Info,
        Success,
        Warning,
        Error
    }
}
