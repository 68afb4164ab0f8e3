/*
 * Picks LogOnPos or the no-op LogOnPosNone by whether the point's EnableLogTimeline setting
 * contains "MLP" or "UBP". ToUpper makes the check case-insensitive, and one setting can enable
 * both.
 */
using System;
using System.Linq;
using System.Text;
using Albeno.Pos.Hosts;

namespace Albeno.Pos
{
    class LogOnPosFactory
    {
        internal ILogOnPos CreateMLP(Host host)
        {
            var enableLogTimeline = host.User.Point.StaticItems.GetString(StaticItemType.EnableLogTimeline).ToUpper();
            if (enableLogTimeline.Contains("MLP"))
            {
                return new LogOnPos(host);
            }
            return new LogOnPosNone();
        }

        internal ILogOnPos CreateUBP(Host host, string inputGenerate)
        {
            var enableLogTimeline = host.User.Point.StaticItems.GetString(StaticItemType.EnableLogTimeline).ToUpper();
            if (enableLogTimeline.Contains("UBP"))
            {
                // Only this variant passes inputGenerate on to LogOnPos.
                return new LogOnPos(inputGenerate, host);
            }
            return new LogOnPosNone();

        }
    }
}
