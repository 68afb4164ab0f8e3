/*
 * Shared log4net logger that all messaging classes write to under one name.
 */
namespace Albeno.Commons.Messaging
{
    using log4net;

    internal class Logger
    {
        public static readonly ILog Log = LogManager.GetLogger("Albeno.Commons.Messaging");
    }
}
