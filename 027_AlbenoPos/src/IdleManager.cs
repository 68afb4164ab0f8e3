/*
 * Detects user inactivity with a Windows Forms timer that ticks every second. Each tick compares
 * the time since the last reset against the threshold; once it is exceeded, the timer stops and
 * IdleTimeout is raised once. Start and Resume reset the activity time, and Start is needed again
 * after a timeout because the timer is stopped. NoIdleManager is the inert variant: it ignores
 * subscriptions, and its CountDown is 0.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Albeno.Pos
{
    public class IdleManager : IIdleManager
    {
        private EventHandler fx;

        public event EventHandler IdleTimeout
        {
            // The compare-exchange loop retries when another thread changes fx between the read
            // and the write, so no concurrent subscription is lost.
            add
            {
                EventHandler handler;
                EventHandler oldHandler;
                do
                {
                    oldHandler = fx;
                    handler = (EventHandler)Delegate.Combine(oldHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref fx, handler, oldHandler) != oldHandler);
            }
            remove
            {
                EventHandler handler;
                EventHandler oldHandler;
                do
                {
                    oldHandler = fx;
                    handler = (EventHandler)Delegate.Remove(oldHandler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref fx, handler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// Stored only so that CountDown can expose it; the timer logic does not use it.
        /// </summary>
        private readonly int countdown;
        private readonly Timer _timer;
        private DateTime _lastActivity;
        private readonly TimeSpan _idleThreshold;
        private bool _suspended;
        public IdleManager(int timeoutSeconds, int countdown)
        {
            _timer = new Timer();
            // One-second ticks make the timeout fire on the first tick after the threshold passes.
            // For example, timeoutSeconds 300 fires about 300 to 301 seconds after the last reset.
            _timer.Interval = 1000;
            _timer.Tick += Timer_Tick;
            _idleThreshold = TimeSpan.FromSeconds(timeoutSeconds);
            this.countdown = countdown;
            _suspended = false;
        }
        public void Start()
        {
            ResetTimer();
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }
        private void ResetTimer()
        {
            _lastActivity = DateTime.Now;
        }
        /// <summary>
        /// Clears the suspended flag and restarts the measurement from now. It does not start the
        /// timer itself.
        /// </summary>
        public void Resume()
        {
            _suspended = false;
            ResetTimer();
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            if (_suspended)
            {
                return;
            }
            
            // A strict comparison: the idle time must exceed the threshold, not just equal it.
            if (DateTime.Now - _lastActivity > _idleThreshold)
            {
                // Stopping before raising keeps the event from firing again on later ticks while
                // handlers run.
                _timer.Stop();
                OnIdleTimeout();
            }
        }

        protected virtual void OnIdleTimeout()
        {
            if (fx != null)
            {
               fx(this, EventArgs.Empty);
            }
        }

        public int CountDown
        {
            get
            {
                return countdown;
            }
        }
    }

    public class NoIdleManager : IIdleManager
    {
        /// <summary>
        /// Handlers are dropped, so IdleTimeout never fires for this manager.
        /// </summary>
        public event EventHandler IdleTimeout
        {
            add { }
            remove { }
        }
        
        public void Start() { }
        public void Stop() { }

        public int CountDown
        {
            get
            {
                return 0;
            }
        }
    }
}
