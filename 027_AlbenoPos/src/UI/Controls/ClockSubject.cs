/*
 * Drives a clock display from a WinForms timer that ticks every second. RegisterObserver keeps a
 * single observer, replacing any earlier one, and ReStarted uses it, so registration must come
 * first. ReStarted starts the timer if stopped, sets the allow flag and pushes the time at once;
 * later ticks push only on the first tick after that or when seconds reach zero.
 */
#region using

using System;
using System.Windows.Forms;

#endregion

namespace Albeno.Pos.UI.Controls
{

    #region Implementaition ClockSubject =====> IClockSubject 

    public class ClockSubject : IClockSubject
    {
        private const string strTimer = " [{0}] - ";
        private IClockObserver observers;
        private Timer timer;
        private bool allow = true;

        public ClockSubject()
        {
            timer = new Timer();
            timer.Interval = 1000;
            timer.Tick += timer_Tick;

            // write log
            Albeno.Pos.SCO.OnLogger.OnInfoLog("(ClockSubject ==> Initialization)");
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // E.g. a restart at 10:15:40 sends " [10:15] - ", the tick at 10:15:41 clears allow
            // and sends again, and the next update comes at 10:16:00.
            if (allow == true || DateTime.Now.Second == 0)
            {
                allow = false;
                observers.Update(string.Format(strTimer, DateTime.Now.ToString("HH:mm")));
            }
        }

        #region IClockSubject members

        public void RegisterObserver(IClockObserver observer)
        {
            observers = observer;
        }

        public void ReStarted()
        {
            if (timer.Enabled == false)
            {
                timer.Start();
                Albeno.Pos.SCO.OnLogger.OnInfoLog("(ClockSubject ==> ReStarted):  timer.Start()");
            }
            allow = true;
            observers.Update(string.Format(strTimer, DateTime.Now.ToString("HH:mm")));
        }

        public void Stopped()
        {
            timer.Stop();
            Albeno.Pos.SCO.OnLogger.OnInfoLog("(ClockSubject ==> Stopped):  timer.Stop()");
        }

        #endregion
    }

    #endregion
}
