/*
 * Forwards clock text to whatever handlers are attached to OnTick. AddSubscriber hands this
 * observer to a subject, which then calls Update with the formatted time. Update wraps the text in
 * DisplayClockEventArgs, logs it and raises OnTick on the caller's thread, and does nothing while
 * no handler is attached.
 */
#region using

using System;              

#endregion

namespace Albeno.Pos.UI.Controls
{

    #region Implemenation ClockObserver =====> IClockObserver

    public class ClockObserver : IClockObserver
    {
        #region Constructor

        public ClockObserver() { }

        #endregion

        #region Event
        
        private EventHandler<DisplayClockEventArgs> observer;
        public event EventHandler<DisplayClockEventArgs> OnTick
        {
            // Adds a handler without a lock: it combines into a snapshot and retries while another
            // thread changed the field between the read and the compare-exchange, so concurrent
            // adds are not lost.
            add
            {
                EventHandler<DisplayClockEventArgs> original;
                EventHandler<DisplayClockEventArgs> updated;

                do
                {
                    original = observer;
                    updated = (EventHandler<DisplayClockEventArgs>)Delegate.Combine(original, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler<DisplayClockEventArgs>>(ref observer, updated, original) != original);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that is not
            // attached leaves the list unchanged.
            remove
            {
                EventHandler<DisplayClockEventArgs> original;
                EventHandler<DisplayClockEventArgs> updated;

                do
                {
                    original = observer;
                    updated = (EventHandler<DisplayClockEventArgs>)Delegate.Remove(original, value);
                }
                while (System.Threading.Interlocked.CompareExchange<EventHandler<DisplayClockEventArgs>>(ref observer, updated, original) != original);
            }
        }

        #endregion

        #region IClockObserver Member's

        public void AddSubscriber(IClockSubject subject)
        {
            subject.RegisterObserver(this);
        }

        public void Update(string buffer)
        {
            if (observer != null)
            {
                DisplayClockEventArgs args = new DisplayClockEventArgs();
                args.DisplayData = buffer;
                Albeno.Pos.SCO.OnLogger.OnInfoLog("(ClockObserver ==> Update): " + buffer);
                observer(this, args);
            }
        }

        #endregion
    }

    #endregion
}
