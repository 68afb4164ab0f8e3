namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Used to handle external notifications like card inserted / removed
    /// notification or pin entry request.
    /// </summary>
    internal interface INotificationHandler
    {
        /// <summary>
        /// Called once after the handler is created, before NotificationReceived is raised.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Notifies that some event has happened.
        /// </summary>
        event NotificationEventHandler NotificationReceived;
    }
}
