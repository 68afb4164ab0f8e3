/*
 * Returns the timer-driven clock subject only when SCO mode is off and the host enables the clock
 * display; otherwise the no-op subject.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;

namespace Albeno.Pos.UI.Controls
{
    internal class ClockSubjectFactory
    {
        internal IClockSubject Create(Host host)
        {
            if (Albeno.Pos.SCO.Configuration.JE_SCO == false
                 && host.StaticItems.GetBoolean(StaticItemType.EnableClockDisplay))
            {
                return new ClockSubject();
            }

            return new ClockNullSubject();
        }
    }
}
