/*
 * Copies user name, password, URL and timeout from a HostConfiguration into a new
 * ProfitAppConfiguration of the ProfitAppAPIv2 library, leaving Args and Validated behind. When
 * info logging is on, it logs the copied user name, URL and timeout, but not the password.
 */
using ProfitAppAPIv2;

namespace Albeno.Pos.ProfitApp
{
    internal class HostConfigurationConverter
    {
        /// <summary>
        /// A null hostConfiguration throws NullReferenceException on the first property read.
        /// </summary>
        internal static IProfitAppConfiguration ProfitAppConfiguration(HostConfiguration hostConfiguration)
        {
            IProfitAppConfiguration profitAppConfiguration = new ProfitAppConfiguration();
            profitAppConfiguration.UserName = hostConfiguration.UserName;
            profitAppConfiguration.PassWord = hostConfiguration.PassWord;
            profitAppConfiguration.PrimaryUrl = hostConfiguration.PrimaryUrl;
            profitAppConfiguration.TimeOutMillisec = hostConfiguration.TimeOutMillisec;
            if (Logger.Log.IsInfoEnabled) {
                Logger.Log.InfoFormat("HostConfigurationConverter ProfitAppConfiguration; userName: " +
                    profitAppConfiguration.UserName + ", url: " + profitAppConfiguration.PrimaryUrl + ", timeout: "
                    + profitAppConfiguration.TimeOutMillisec); }

            return profitAppConfiguration;
        }
    }



}
