using log4net;

namespace Albeno.Commons.Communication
{
    class Logger
    {
        public static readonly ILog Log = LogManager.GetLogger(
            "Albeno.Commons.Communication");
    }
}
