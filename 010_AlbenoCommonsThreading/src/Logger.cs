/*
 * Holds the one log4net logger that the threading classes in this assembly share.
 */
using log4net;

namespace Albeno.Commons.Threading
{
    class Logger
    {
        public static readonly ILog Log = LogManager.GetLogger("Albeno.Commons.Threading");
    }
}
