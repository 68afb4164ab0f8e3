using System;
using System.Data.SqlClient;
using System.IO;
using Albeno.Pos.Configuration;
using Microsoft.Win32;
using Xunit;

namespace Albeno.Tests.Configuration
{
    /// <summary>
    /// 026's configuration store in the database (ConfigurationManagerFactory with a connection string), on the SQL Server stand-in.
    /// </summary>
    public class SystemConfigurationDatabaseTests : IDisposable
    {
        private readonly string live = Path.Combine(Path.GetTempPath(), "sqlserver-test-" + Guid.NewGuid().ToString("N") + ".json");
        private readonly StandIns.SqlServer.SqlServer server;
        private readonly string connectionString;

        public SystemConfigurationDatabaseTests()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            server = new StandIns.SqlServer.SqlServer(0, Path.Combine(dir, "SqlServerData.json"), Path.Combine(dir, "SqlServerProcedures.map"), live);
            connectionString = "Data Source=127.0.0.1," + server.Port + ";Initial Catalog=galromex_pos;User ID=posnet;Password=pos";
        }

        public void Dispose()
        {
            SqlConnection.ClearAllPools();
            server.Stop();
            File.Delete(live);
        }

        [Fact]
        public void ConfigurationValueIsStoredInTheDatabaseAndReadBack()
        {
            ISystemConfigurationManager manager = new ConfigurationManagerFactory(connectionString).Create(ConfigurationDomainType.Pos);
            manager.SetString("901", "stand-in");
            manager.SetInt32("902", 42);

            ISystemConfigurationManager again = new ConfigurationManagerFactory(connectionString).Create(ConfigurationDomainType.Pos);
            Assert.Equal("stand-in", again.GetString("901"));
            Assert.Equal(42, again.GetInt32("902"));
            Assert.Null(again.GetString("903"));
            Assert.Contains("stand-in", File.ReadAllText(live));
        }

        [Fact]
        public void RegistryValuesAreCopiedOnceIntoAnEmptyDatabaseDomain()
        {
            const string path = @"Software\Albeno\Pos\Agent";
            Registry.LocalMachine.DeleteSubKeyTree(path, false);
            try
            {
                using (var key = Registry.LocalMachine.CreateSubKey(path))
                    key.SetValue("001", "2026-12-01 10:00:00");
                var factory = new ConfigurationManagerFactory(connectionString);
                factory.CreateInitializer(ConfigurationDomainType.Agent, connectionString).Initialize();

                using (var key = Registry.LocalMachine.CreateSubKey(path))
                    key.SetValue("001", "changed");
                factory.CreateInitializer(ConfigurationDomainType.Agent, connectionString).Initialize();

                var agent = factory.Create(ConfigurationDomainType.Agent);
                Assert.Equal("2026-12-01 10:00:00", agent.GetString("001"));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(path, false);
            }
        }
    }
}
