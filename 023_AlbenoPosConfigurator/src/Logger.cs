/*
 * Gives access to the log4net logger named "Albeno.Pos.Configurator", which log4net returns as the
 * same logger on every call.
 */
namespace Albeno.Pos.Configurator {
    #region Using Directives

    using System.Net.Sockets;

    using log4net;

    #endregion

    internal class Logger {
        #region Properties

        public static ILog Log {
            get { return LogManager.GetLogger("Albeno.Pos.Configurator"); }
        }

        #endregion
    }
}
