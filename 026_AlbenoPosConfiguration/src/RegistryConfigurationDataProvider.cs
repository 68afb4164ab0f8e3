using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// Provides configuration data from the registry.
    /// </summary>
    class RegistryConfigurationDataProvider : ISourceConfigurationDataProvider
    {
        private readonly ConfigurationDomainType domain;
        private readonly string path;

        /// <summary>
        /// Initializes the provide with the specified path and configuration domain.
        /// </summary>
        /// <param name="path">Path to the registry key to be read.</param>
        /// <param name="domain">Configuration domain to which configuration belong.</param>
        public RegistryConfigurationDataProvider(string path, ConfigurationDomainType domain)
        {
            this.domain = domain;
            this.path = path;
        }

        /// <summary>
        /// Reads all the configuration entries from the provided source.
        /// </summary>
        /// <returns>IList containing the configuration entries.</returns>
        public IList<IConfigurationEntry> GetAll()
        {
            List<IConfigurationEntry> result = new List<IConfigurationEntry>();

            try
            {
                // CreateSubKey opens the key with write access and creates it if it is missing, so
                // the first read on a machine leaves an empty key behind.
                RegistryKey rk = Registry.LocalMachine.CreateSubKey(this.path);

                string[] names = rk.GetValueNames();

                foreach (string name in names)
                {
                    IConfigurationEntry entry = new ConfigurationEntry();
                    entry.Domain = this.domain;
                    entry.Name = name;
                    // Each value is stored as its ToString text, so non-string registry values are
                    // turned into text here.
                    entry.Value = rk.GetValue(name).ToString();

                    result.Add(entry);
                }
            }
            catch (Exception ex)
            {
                Logger.Log.Warn("Cannot get registry entries. Returning 0 entries in any case.", ex);
                result.Clear();
            }

            return result;
        }
    }
}
