/*
 * Builds the configuration manager for a domain, with each domain mapped to a fixed registry path.
 * Given a connection string, the registry manager is wrapped with database counterparts in a
 * decision manager that picks one store at start. Without one, the registry manager is returned
 * directly. The factory also builds initializers that pair a registry source with a database
 * destination.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Albeno.Pos.Configuration
{
    public class ConfigurationManagerFactory
    {
        /// <summary>
        /// Only Pos and Agent are mapped, so any other domain makes the indexer throw
        /// KeyNotFoundException in both Create and CreateInitializer.
        /// </summary>
        private IDictionary<ConfigurationDomainType, String> registryPathMap;

        private readonly String connectionString;

        public ConfigurationManagerFactory(String connectionString)
        {
            this.Initialize();
            this.connectionString = connectionString;
        }

        private void Initialize()
        {
            Logger.Log.Info("Initializing ConfigurationManagerFactory.");
            registryPathMap = new Dictionary<ConfigurationDomainType, String>();
            registryPathMap.Add(ConfigurationDomainType.Pos, @"Software\Albeno\Pos");
            registryPathMap.Add(ConfigurationDomainType.Agent, @"Software\Albeno\Pos\Agent");
        }

        public ISystemConfigurationManager Create(ConfigurationDomainType domain)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Creating ISystemConfigurationManager for domain {0}.", domain);
            }

            RegistrySystemConfigurationManager registryConfigurationManager = new RegistrySystemConfigurationManager(registryPathMap[domain]);

            // Only a null connection string selects the registry-only manager; an empty string
            // still takes the database path.
            if (connectionString != null)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.Debug("CreatingDecisionConfigurationManager using both registry and database managers.");
                }

                // The one registry manager instance serves both as the registry entry counter and
                // as the registry fallback manager.
                DecisionSystemConfigurationManager decisionConfigurationManager = new DecisionSystemConfigurationManager(
                    registryConfigurationManager,
                    new DatabaseConfigurationDataProvider(domain, connectionString),
                    new DatabaseSystemConfigurationManager(domain, connectionString),
                    registryConfigurationManager);
                // Must run before the manager is returned, because it chooses the store that every
                // later call goes to.
                decisionConfigurationManager.Initialize();
                return decisionConfigurationManager;
            }
            else
            {
                Logger.Log.Debug("Creating RegistrySystemConfigurationManager.");
                return registryConfigurationManager;
            }
        }

        public IConfigurationInitializer CreateInitializer(ConfigurationDomainType domain, String connectionString)
        {
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Creating IConfigurationInitializer for domain {0}", domain);
            }
            // Uses the connectionString argument, not the one given to the constructor.
            return new TransferConfigurationInitializer(domain, new RegistryConfigurationDataProvider(this.registryPathMap[domain], domain), new DatabaseConfigurationDataProvider(domain, connectionString));
        }
    }
}
