/*
 * Lets one thread block until another thread releases it, its timeout runs out, or another thread
 * hands it an exception. Wait blocks on an auto-reset event. Set releases the event, and Throw
 * stores an exception and then releases it. Reset clears the stored exception and unsignals the
 * event. ResetTimeout moves the start time forward and makes Wait wait one more round.
 */
using System;
using System.Threading;

namespace Albeno.Commons.Threading
{
    public class SynchronizationManager : ISynchronizationManager
    {
        /// <summary>
        /// Auto-reset: each Set releases one WaitOne and then the event returns to unsignaled.
        /// </summary>
        private readonly EventWaitHandle waitHandle;
        private readonly object lastExceptionLock = new object();
        private Exception lastException;

        /// <summary>
        /// Elapsed time is measured from this value, which Wait sets and ResetTimeout moves
        /// forward.
        /// </summary>
        private DateTime beginWait;
        private readonly object resetLock = new object();
        private bool resetWait;

        public SynchronizationManager(bool initialState)
        {
            waitHandle = new AutoResetEvent(initialState);
            resetWait = false;
        }

        public void Wait()
        {
            Wait(-1);
        }

        public void Wait(int timeout)
        {
            // Drops timeout resets made before this wait began.
            resetWait = false;

            if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Waiting for handle to be released using timeout {0}.", timeout);
            beginWait = DateTime.Now;
            waitHandle.WaitOne(timeout);
            // Waits again with the full timeout after each ResetTimeout, until Throw stores an
            // exception.
            while (resetWait && lastException == null)
            {
                Logger.Log.Info("Waiting for handle once more because the timeout has been reset.");
                resetWait = false;
                waitHandle.WaitOne(timeout);
            }

            // A stored exception takes precedence over the timeout check and becomes the inner
            // exception.
            lock (lastExceptionLock)
            {
                if (lastException != null)
                {
                    throw new SynchronizationManagerException("SynchronizationManager has detected exception thrown from another thread.", lastException);
                }
            }

            var endWait = DateTime.Now;
            var difference = (endWait - beginWait).TotalMilliseconds;
            if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Time difference from the beginning or from the last timeout reset: {0}.", difference);

            // Counts as a timeout when the elapsed time comes within 20 ms of the limit. Example:
            // with timeout 1000, a release 985 ms after the start gives 1005 >= 1000 and throws,
            // while a release at 970 ms gives 990 and returns normally. A timeout of -1 never
            // throws here.
            if (timeout != -1 && difference + 20 >= timeout)
            {
                Logger.Log.WarnFormat("Timeout {0} has exceeded", timeout);
                throw (new SynchronizationManagerTimeoutException(String.Format("Timeout {0} has exceeded.", timeout)));
            }
            Logger.Log.Debug("Wait operation has been finished.");
        }

        public void Set()
        {
            Logger.Log.Debug("Setting lastException to null.");
            bool result;

            lock (lastExceptionLock)
            {
                lastException = null;
            }

            Logger.Log.Debug("Releasing handle.");
            // Clears any pending timeout reset, so the released waiter returns instead of waiting
            // another round.
            resetWait = false;
            result = waitHandle.Set();
            Thread.Sleep(1);
            if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Set operation has been finished with result = {0}.", result);
        }

        public void Reset()
        {
            Logger.Log.Debug("Resetting synchronization manager state. Setting lastException to null.");
            bool result;

            lock (lastExceptionLock)
            {
                lastException = null;
            }

            // Unsignals the event, so a release that no waiter consumed no longer lets the next
            // Wait return at once.
            result = waitHandle.Reset();
            Thread.Sleep(1);
            if (Logger.Log.IsDebugEnabled) Logger.Log.DebugFormat("Reset operation has been finished with result = {0}.", result);
        }

        public void ResetTimeout()
        {
            Logger.Log.Info("Resetting timeout.");
            lock (resetLock)
            {
                beginWait = DateTime.Now;
                resetWait = true;
            }
        }

        public void Throw(Exception exception)
        {
            if (Logger.Log.IsInfoEnabled) Logger.Log.InfoFormat("Setting lastException to {0}", exception);
            lock (lastExceptionLock)
            {
                lastException = exception;
            }

            Logger.Log.Debug("Releasing handle.");
            waitHandle.Set();
            Thread.Sleep(1);
            Logger.Log.Debug("Throw operation has been finished.");
        }
    }
}
