using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Collection of arguments<para/>
    /// Main params:<para/>
    /// - timerStopped
    /// </summary>
    public class EpMessageAlertStopEventArgs : EventArgs
    {
        /// <summary>
        /// True when the timer-driven clear raises the event; nothing else constructs it here.
        /// </summary>
        public EpMessageAlertStopEventArgs(bool _timerStopped)
        {
            timerStopped = _timerStopped;
        }
        /// <summary>
        /// Alert stopped
        /// </summary>
        private bool timerStopped;
        /// <summary>
        /// Argument 
        /// </summary>
        public bool TimerStopped
        {
            get
            {
                return this.timerStopped;
            }
        }
    }
}
