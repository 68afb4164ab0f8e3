/*
 * Does nothing at session end: OnXReport returns null and MessageInfo is empty.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    class SessionOffReportsNull : ISessionOffReports
    {
        public Errors OnXReport()
        {
            return null;
        }

        public string MessageInfo
        {
            get { return string.Empty; }
        }
    }
}
