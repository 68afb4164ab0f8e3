/*
 * Clock subject whose methods all do nothing; the factory returns it when no clock display should
 * run.
 */
namespace Albeno.Pos.UI.Controls
{
    public class ClockNullSubject : IClockSubject
    {
        #region IClockSubject Members

        public void RegisterObserver(IClockObserver observer)
        {
        }

        public void ReStarted()
        {
        }

        public void Stopped()
        {
        }

        #endregion
    }
}
