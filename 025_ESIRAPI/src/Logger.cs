/*
 * Returns the log4net logger named Albeno.Esir, looked up on each access.
 */
using log4net;

namespace ESIR_API
{
    internal class Logger
    {
        public static ILog Log
        {
            get
            {
                return LogManager.GetLogger("Albeno.Esir");
            }
        }
    }
}
