using System;
using System.Data.SqlClient;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;
using Xunit;

namespace Albeno.Tests.PosData
{
    /// <summary>
    /// The SQL Server stand-in where the till looks for its local database (".", port 1433), and a
    /// Host for till 1 as the till builds it and starts it (static items, then the system settings). The tests that use it run one after another,
    /// and apart from the other collections (the configurator's tests want port 1433 too); the data layer's
    /// tests of web services run in the collection as well, since Mono's first reads of the configuration
    /// race with the loyalty tests' back end when they run beside them.
    /// </summary>
    public sealed class PosDatabase : IDisposable
    {
        private readonly string live = Path.Combine(Path.GetTempPath(), "posdata-" + Guid.NewGuid().ToString("N") + ".json");
        private readonly StandIns.SqlServer.SqlServer server;

        public PosDatabase()
        {
            // Mono reads the test run's appSettings wrongly once SqlClient has sent an nvarchar(max)
            // parameter before anything read them (the loyalty tests' back end reads them later): read them first.
            System.Configuration.ConfigurationManager.AppSettings.Get("SqlServer");
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Another test run on this machine may hold the port for a while: wait for it.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    server = new StandIns.SqlServer.SqlServer(1433, Path.Combine(dir, "SqlServerData.json"), Path.Combine(dir, "SqlServerProcedures.map"), live);
                    break;
                }
                catch (SocketException) when (attempt < 120)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>The stand-in's tables as it last wrote them.</summary>
        internal string Tables()
        {
            return File.ReadAllText(live);
        }

        internal Host NewHost()
        {
            IPosConfiguration configuration = new PosConfigurationManagerFactory().Create().Create();
            configuration.PosNumber = 1;
            var host = new Host(configuration, null, null, null, null, null);
            // The till reads the static items before anyone logs on (Master's start).
            Assert.Null(host.GetStaticItems());
            Setup.Initialize(host.ConnectionString);
            return host;
        }

        public void Dispose()
        {
            SqlConnection.ClearAllPools();
            server.Stop();
            File.Delete(live);
        }
    }

    [CollectionDefinition("PosData", DisableParallelization = true)]
    // ESIR_API initialises once a process, so its tests and TmSrb's share one Esir fixture here.
    public class PosDataCollection : ICollectionFixture<PosDatabase>, ICollectionFixture<Albeno.Tests.Esir.EsirFixture>
    {
    }
}
