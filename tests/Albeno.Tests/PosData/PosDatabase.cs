using System;
using System.Data.SqlClient;
using System.IO;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Xunit;

namespace Albeno.Tests.PosData
{
    /// <summary>
    /// The SQL Server stand-in where the till looks for its local database (".", port 1433), and a
    /// Host for till 1 as the till builds it. The tests that use it run one after another.
    /// </summary>
    public sealed class PosDatabase : IDisposable
    {
        private readonly string live = Path.Combine(Path.GetTempPath(), "posdata-" + Guid.NewGuid().ToString("N") + ".json");
        private readonly StandIns.SqlServer.SqlServer server;

        public PosDatabase()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            server = new StandIns.SqlServer.SqlServer(1433, Path.Combine(dir, "SqlServerData.json"), Path.Combine(dir, "SqlServerProcedures.map"), live);
        }

        internal Host NewHost()
        {
            IPosConfiguration configuration = new PosConfigurationManagerFactory().Create().Create();
            configuration.PosNumber = 1;
            var host = new Host(configuration, null, null, null, null, null);
            // The till reads the static items before anyone logs on (Master's start).
            Assert.Null(host.GetStaticItems());
            return host;
        }

        public void Dispose()
        {
            SqlConnection.ClearAllPools();
            server.Stop();
            File.Delete(live);
        }
    }

    [CollectionDefinition("PosData")]
    public class PosDataCollection : ICollectionFixture<PosDatabase>
    {
    }
}
