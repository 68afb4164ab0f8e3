namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Represents the method that will handle the notification event.
    /// </summary>
    /// <param name="notification"></param>
    public delegate void NotificationEventHandler(NotificationType notification);
}
