/*
 * Holds the single log4net logger that BitwiseRotator writes its rotation traces to.
 */
using log4net;

namespace Albeno.Commons.Binary
{
    class Logger
    {
        /// <summary>
        /// Created once per process under this fixed name, which logging configuration matches.
        /// </summary>
        public static readonly ILog Log = LogManager.GetLogger(
            "Albeno.Commons.Binary");
    }
}
