/*
 * Gives callers the log4net logger named "Albeno.Pos", fetched from LogManager on each access.
 */
using log4net;
using log4net.Config;

using Albeno.Pos.Configuration;

namespace Albeno.Pos
{
    class Logger
    {
        public static ILog Log
        {
            get
            {
                return LogManager.GetLogger("Albeno.Pos");
            }
        }
    }
}
