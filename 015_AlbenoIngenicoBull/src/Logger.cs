/*
 * Holds one shared log4net logger, named after the namespace, used throughout these classes.
 */
using log4net;

namespace Albeno.IngenicoBull
{
    internal class Logger
    {
        public static readonly ILog Log = LogManager.GetLogger("Albeno.IngenicoBull");
    }
}
