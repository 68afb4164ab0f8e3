/*
 * Returns the log4net logger named after this namespace on every access.
 */
using log4net;

namespace Albeno.Pos.Configuration
{
    internal class Logger
    {
        public static ILog Log
        {
            get { return (LogManager.GetLogger("Albeno.Pos.Configuration")); }
        }
    }
}
