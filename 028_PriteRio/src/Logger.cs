/*
 * Exposes one static log4net logger, named Albeno.BankSoft, that every class shares.
 */
using log4net;

namespace PriteRio
{
    public class Logger
    {
        public Logger()
        {
        }
        public static readonly ILog Log = LogManager.GetLogger("Albeno.BankSoft");
    }
}
