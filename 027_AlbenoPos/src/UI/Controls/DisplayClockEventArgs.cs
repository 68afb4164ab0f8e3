#region using

using System;

#endregion

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// Carries the text shown by the clock display.
    /// </summary>
    public class DisplayClockEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the formatted time text, for example " [14:05] - ", as built by ClockSubject.
        /// </summary>
        public string DisplayData { get; set; }
    }
}
