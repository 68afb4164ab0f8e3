using log4net;

namespace Registrator
{
    /// <summary>
    /// Log of the e-fiscalization registrator (TmSrb writes its SDC switching here).
    /// </summary>
    class Logger
    {
        public static ILog Log
        {
            get
            {
                return LogManager.GetLogger("Registrator");
            }
        }
    }
}
