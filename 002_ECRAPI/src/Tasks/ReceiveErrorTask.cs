/*
 * Task that passes one receive-error description to the error handler on the executor thread. With
 * a null handler, Run does nothing.
 */
namespace ECR_API.Tasks
{
    internal class ReceiveErrorTask : Task
    {
        protected ReceiveErrorHandler eventHandler;
        protected string eventMessage;

        internal ReceiveErrorTask(ReceiveErrorHandler handler, string message)
        {
            eventHandler = handler;
            eventMessage = message;
        }

        public void Run()
        {
            if (eventHandler != null)
            {
                eventHandler(eventMessage);
            }
        }
    }
}
