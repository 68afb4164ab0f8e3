/*
 * Task that delivers one decoded terminal message to its typed handler when the executor runs it.
 * With a null handler, Run does nothing.
 */
using ECR_API.Message;

namespace ECR_API.Tasks
{
    internal class P2EMessageTask<T> : Task where T : P2EMessage
    {
        protected P2EMessageHandler<T> eventHandler;
        protected T eventMessage;

        internal P2EMessageTask(P2EMessageHandler<T> handler, T message)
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
