/*
 * Exposes the shared log4net logger that OnLogger's level-gated methods write through.
 */
using log4net;

namespace Albeno.SeniorCardAPI
{
    internal class Logger
    {
        public static readonly ILog Log = LogManager.GetLogger("Albeno.SeniorCard");
    }
}
