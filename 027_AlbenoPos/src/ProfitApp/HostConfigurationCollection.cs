/*
 * Keeps one HostConfiguration per HostConfigurationType, created at first registration and read
 * back by type. Both methods work only on the private dataTypes dictionary and leave the inherited
 * Dictionary entries untouched. AddDataTypeConfiguration must therefore run for a type before
 * GetHostConfiguration asks for it.
 */
using System.Collections.Generic;

namespace Albeno.Pos.ProfitApp
{
    internal class HostConfigurationCollection : Dictionary<HostConfigurationType, HostConfiguration>
    {
        private IDictionary<HostConfigurationType, HostConfiguration> dataTypes;

        internal HostConfigurationCollection()
        {
            dataTypes = new Dictionary<HostConfigurationType, HostConfiguration>();
        }
        internal HostConfiguration GetHostConfiguration(HostConfigurationType hostConfigurationType)
        {
            // The indexer throws KeyNotFoundException when no configuration was ever added for
            // this type.
            return dataTypes[hostConfigurationType];
        }
        internal void AddDataTypeConfiguration(IHostConfigurations configurations)
        {
            // The first registration wins: a later call with the same type never calls
            // GetHostConfiguration on the new source and keeps the earlier entry.
            if (!dataTypes.ContainsKey(configurations.GetHostConfigurationType))
            {
                HostConfiguration hostConfiguration = configurations.GetHostConfiguration();
                dataTypes.Add(configurations.GetHostConfigurationType, hostConfiguration);
                if (Logger.Log.IsInfoEnabled)
                {
                    Logger.Log.InfoFormat("HostConfigurationCollection/AddDataTypeConfiguration ==> type: {0}", configurations.GetHostConfigurationType);
                }
            }
        }

    }
    internal class HostConfiguration
    {
        internal string PassWord { get; set; }
        internal string PrimaryUrl { get; set; }
        internal int TimeOutMillisec { get; set; }
        internal string UserName { get; set; }
        internal string Args { get; set; }
        internal bool Validated { get; set; }

        /// <summary>
        /// Defaults are empty strings, a zero timeout and Validated false, so an unfilled
        /// configuration carries no null strings.
        /// </summary>
        internal HostConfiguration()
        {
            PassWord = string.Empty;
            PrimaryUrl = string.Empty;
            TimeOutMillisec = 0;
            UserName = string.Empty;
            Args = string.Empty;
            Validated = false;
        }
    }

}
