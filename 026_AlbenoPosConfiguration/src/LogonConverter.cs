/*
 * Converts the logon mode between its stored digit code and the LogonType enum, in both
 * directions.
 */
namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// LogonConverter
    /// </summary>
    class LogonConverter : IPosConfigurationValueConverter<LogonType>
    {
        #region IPosConfigurationValueConverter<LogonType> Members

        public LogonType From(string value)
        {
            switch (value)
            {
                case "1":
                    return LogonType.ServerExclusive;
                case "2":
                    return LogonType.Server;
                // Any text other than "1" or "2" reads as Local, including "0", empty and null.
                // Since Local writes back as "0", an unknown code such as "7" becomes "0" after a
                // round trip.
                default:
                    return LogonType.Local;
            }
        }

        public string To(LogonType value)
        {
            switch (value)
            {
                case LogonType.ServerExclusive:
                    return "1";
                case LogonType.Server:
                    return "2";
                default:
                    return "0";
            }
        }

        #endregion
    }
}
