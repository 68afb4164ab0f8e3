using log4net;

namespace PririDex
{
    /// <summary>
    /// Albeno logger instance. All logging in Albeno must be handled this way.
    /// </summary>
    public class EpLogger
    {
        /// <summary>
        /// Log property, which is used to provide access to the common logger.
        /// </summary>

        public static readonly ILog Log = LogManager.GetLogger("Albeno.DratetiaSinglPos");
    }
}
