/*
 * Static access point to the POS configuration store. Initialize must run with a connection string
 * before any Get or Set, or CheckManager throws InvalidOperationException. Each Get returns the
 * caller's default when the manager gives back its empty marker.
 */
using Albeno.Pos.Configuration;
using System;

namespace Albeno.Pos
{
    internal class Setup
    {
        private static ISystemConfigurationManager systemConfigurationManager;

        /// <summary>
        /// Calling it again replaces the manager for all later calls.
        /// </summary>
        public static void Initialize(string connectionString)
        {
            systemConfigurationManager = new ConfigurationManagerFactory(connectionString).Create(ConfigurationDomainType.Pos);
        }

        /// <summary>
        /// -1 is treated as not set, so a stored -1 cannot be read back: Get("x", 5) returns 5 for
        /// it.
        /// </summary>
        public static int Get(string ptr, int recent)
        {
            CheckManager();
            int value = systemConfigurationManager.GetInt32(ptr);
            return ((value == -1) ? recent : value);
        }

        public static string Get(string ptr, string recent)
        {
            CheckManager();
            string value = systemConfigurationManager.GetString(ptr);
            return value ?? recent;
        }

        /// <summary>
        /// DateTime.MinValue means not set and returns the supplied default.
        /// </summary>
        public static DateTime Get(string ptr, DateTime recent)
        {
            CheckManager();
            DateTime value = systemConfigurationManager.GetDateTime(ptr);
            return ((value == DateTime.MinValue) ? recent : value);
        }

        public static void Set(string ptr, DateTime recent)
        {
            CheckManager();
            systemConfigurationManager.SetDateTime(ptr, recent);
        }

        public static void SetValueCustom(string name, string value, int type)
        {
            CheckManager();
            systemConfigurationManager.SetValueCustom(name, value, type);
        }

        public static void Set(string ptr, int value)
        {
            CheckManager();
            systemConfigurationManager.SetInt32(ptr, value);
        }

        private static void CheckManager()
        {
            if (systemConfigurationManager == null)
            {
                throw new InvalidOperationException("Cannot use Setup without intialization.");
            }
        }
    }
}
