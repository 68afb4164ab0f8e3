/*
 * One shared log4net logger, fetched once by a fixed name.
 */
using log4net;

namespace Albeno.Ixnenor.Cs300.Core
{
    internal class Logger
    {
        public static readonly ILog Log = LogManager.GetLogger("Albeno.Bizerba.Cs300.Core");
    }
}
