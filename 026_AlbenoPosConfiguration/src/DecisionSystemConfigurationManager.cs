/*
 * Forwards every configuration call to one of two managers, chosen once by Initialize from entry
 * counts. The database manager is used unless the database is empty while the registry has
 * entries. Initialize must run before any other call, since until then no manager is chosen and
 * each forwarding method would fail on a null reference. The choice is never revisited, so entries
 * added later do not switch an existing instance.
 */
using System;

namespace Albeno.Pos.Configuration
{
    internal class DecisionSystemConfigurationManager : ISystemConfigurationManager, IInitializable
    {
        private readonly IConfigurationEntryCounter registryCounter;

        private readonly IConfigurationEntryCounter databaseCounter;

        private readonly ISystemConfigurationManager databaseManager;

        private readonly ISystemConfigurationManager registryManager;

        /// <summary>
        /// Set only by Initialize, then used by every forwarding method.
        /// </summary>
        private ISystemConfigurationManager actualManager;

        public DecisionSystemConfigurationManager(IConfigurationEntryCounter registryCounter, IConfigurationEntryCounter databaseCounter, ISystemConfigurationManager databaseManager, ISystemConfigurationManager registryManager)
        {
            this.registryCounter = registryCounter;
            this.databaseCounter = databaseCounter;
            this.databaseManager = databaseManager;
            this.registryManager = registryManager;
        }

        public void Initialize()
        {
            Logger.Log.Info("Instantiating DecisionSystemConfigurationManager");

            // The database count runs first, and the registry is counted only when it is 0. For
            // example, database 4 gives database, and database 0 with registry 0 also gives
            // database. Only database 0 with registry 7 falls back to the registry. A counter
            // exception, such as ConfigurationException from the database count, propagates and
            // leaves no manager chosen.
            if (databaseCounter.GetCount() > 0 || registryCounter.GetCount() == 0)
            {
                Logger.Log.Debug("Configuration entries have been found in database. Using database manager.");
                this.actualManager = this.databaseManager;
            }
            else
            {
                Logger.Log.Debug("Configuration entries have not been found in database. Using registry manager.");
                this.actualManager = this.registryManager;
            }
        }

        public int GetInt32(string name)
        {
            return this.actualManager.GetInt32(name);
        }

        public void SetInt32(string name, int value)
        {
            this.actualManager.SetInt32(name, value);
        }

        public long GetInt64(string name)
        {
            return this.actualManager.GetInt64(name);
        }

        public void SetInt64(string name, long value)
        {
            this.actualManager.SetInt64(name, value);
        }

        public string GetString(string name)
        {
            return this.actualManager.GetString(name);
        }

        public void SetString(string name, string value)
        {
            this.actualManager.SetString(name, value);
        }

        public DateTime GetDateTime(string name)
        {
            return this.actualManager.GetDateTime(name);
        }

        public void SetDateTime(string name, DateTime value)
        {
            this.actualManager.SetDateTime(name, value);
        }

        public void Clear()
        {
            this.actualManager.Clear();
        }

        public void SetValueCustom(string name, string value, int type)
        {
            this.actualManager.SetValueCustom(name, value, type);
        }

        public void RemoveTag(string nameTag)
        {
            this.actualManager.RemoveTag(nameTag);
        }
    }
}
