namespace Albeno.Pos
{
    /// <summary>
    /// default configurator
    /// </summary>
    internal class CheckServiceAccessConfigurator
    {
        /// <summary>
        /// default period between web service checks
        /// </summary>
        public static int period_interval_peek_web_service = 15000;
    }
}
