/*
 * Builds the idle manager from the host's automatic-logoff setting.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using System;
using System.Text;

namespace Albeno.Pos
{
    public static class IdleManagerFactory
    {
        internal static IIdleManager Create(Host host, bool touch)
        {
            // When SCO.Configuration.JE_SCO is set, the setting is not read and a NoIdleManager is
            // returned.
            if (!SCO.Configuration.JE_SCO)
            {
                // da li je ukljucen timer za sesiju
                string timerString = host.StaticItems.GetString(StaticItemType.EnableAutomaticLogOffInactivity);
                int interval = 0;
                int countDown = 0;
                if (!string.IsNullOrEmpty(timerString))
                {
                    // The setting has the form "interval:countdown" in seconds. "300:30" gives 300
                    // and 30, and "300" gives 300 and 0. With three or more parts the countdown
                    // stays 0, and non-numeric text leaves 0 because TryParse fails.
                    string[] tmpTime = timerString.Split(':');
                    int.TryParse(tmpTime[0], out interval);

                    if (tmpTime.Length == 2)
                    {
                        int.TryParse(tmpTime[1], out countDown);
                    }
                }


                // Only a positive interval creates a real IdleManager. An empty, zero, negative or
                // unparsable interval falls through to NoIdleManager.
                if (interval > 0)
                {
                    return new IdleManager(interval, countDown);
                }
            }
            
            return new NoIdleManager();
        }
    }
}
