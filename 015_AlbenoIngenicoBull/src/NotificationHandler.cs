/*
 * Attaches to the communicator's MessageReceived event on Initialize, and passes a
 * NotificationType on to NotificationReceived subscribers whenever OnNotificationReceived is
 * called. Initialize should run once, because each call adds another subscription.
 */
using ECR_API.Message;
using ECR_API.Message.P2E;

namespace Albeno.IngenicoBull
{
    internal class NotificationHandler : INotificationHandler
    {
        private readonly ICommunicator communicator;

        public NotificationHandler(ICommunicator communicator)
        {
            this.communicator = communicator;
        }
        #region INotificationHandler Members
        public void Initialize()
        {
            communicator.MessageReceived += CommunicatorOnMessageReceived;
        }
        #endregion
        #region event handlers
        public void CommunicatorOnMessageReceived(object sender, P2EMessage message)
        {
        }
        #endregion
        #region INotificationHandler Members
        public event NotificationEventHandler NotificationReceived;

        public void OnNotificationReceived(NotificationType notification)
        {
            // With no subscribers the delegate is null, and invoking it would throw a
            // NullReferenceException.
            if (NotificationReceived != null)
            {
                NotificationReceived(notification);
            }
        }
        #endregion
    }
}
