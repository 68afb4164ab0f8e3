using log4net;

namespace AlbenoCommunication
{
    /// <summary>
    /// Log of the till's exchange with the back office (BacksDocument writes the steps of a
    /// refund imported from the back office here).
    /// </summary>
    class Logger
    {
        public static ILog Log
        {
            get
            {
                return LogManager.GetLogger("AlbenoCommunication");
            }
        }
    }
}
