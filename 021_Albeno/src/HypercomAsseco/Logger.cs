/*
 * One shared log4net logger that the classes here write their debug messages to.
 */
namespace Albeno.HypercomAsseco
{
    internal class Logger
    {
        public static readonly log4net.ILog Log = log4net.LogManager.GetLogger("Albeno.HypercomAsseco");
    }
}
