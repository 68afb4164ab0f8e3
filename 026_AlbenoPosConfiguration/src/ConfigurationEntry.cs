/*
 * Stores one configuration value as a domain, a name and a text value. This is the item shape
 * DatabaseConfigurationDataProvider.Save writes with one stored-procedure call each.
 */
using System;

namespace Albeno.Pos.Configuration
{
    internal class ConfigurationEntry : IConfigurationEntry
    {
        private ConfigurationDomainType domain;

        private String name;
        private String value;

        public ConfigurationDomainType Domain
        {
            get { return this.domain; }
            set { this.domain = value; }
        }

        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public String Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Uses the runtime type's full name, so a subclass shows its own name. A null name or
        /// value prints as empty text.
        /// </summary>
        public override System.String ToString()
        {
            // Example result: "Albeno.Pos.Configuration.ConfigurationEntry [Domain = Pos, Name =
            // x, Value = 1]".
            return String.Format("{0} [Domain = {1}, Name = {2}, Value = {3}]", this.GetType().FullName, this.Domain, this.Name, this.Value);
        }
    }
}
