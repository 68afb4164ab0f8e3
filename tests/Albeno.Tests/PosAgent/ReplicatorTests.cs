using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using Albeno.Pos.Agent;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.PosAgent
{
    /// <summary>The till's local instance and the central one (stand-ins on free ports), and the agent's
    /// replicator and request server joined as Service.DelayedStart joins them.</summary>
    public sealed class AgentFixture : IDisposable
    {
        public readonly string LocalLive = Live(), CentralLive = Live();
        public readonly Replicator Replicator = new Replicator();
        private readonly Server server = new Server();
        private readonly StandIns.SqlServer.SqlServer local, central;

        public AgentFixture()
        {
            local = StandIn(LocalLive);
            central = StandIn(CentralLive);
            Replicator.ServerDatabaseServerName = "127.0.0.1," + central.Port;
            Replicator.LocalDatabaseConnectionString = "data source=127.0.0.1," + local.Port + ";initial catalog=hubie_pos;user id=posnet;password=pos";
            Replicator.Unit = 1;
            // The agent's own log (Sql, read once from the setup) goes to this local instance too, as it would
            // with a setup that names it; otherwise the log written when Stop aborts the worker waits on port 1433.
            typeof(Replicator).Assembly.GetType("Albeno.Pos.Agent.Sql").GetField("_getConnectionString", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Replicator.LocalDatabaseConnectionString);
            server.LocalAddress = "127.0.0.1";
            Assert.True(Replicator.Start(server, 1) && server.Start(Replicator));
        }

        private static string Live() => Path.Combine(Path.GetTempPath(), "agent-test-" + Guid.NewGuid().ToString("N") + ".json");

        private static StandIns.SqlServer.SqlServer StandIn(string live)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            return new StandIns.SqlServer.SqlServer(0, Path.Combine(dir, "SqlServerData.json"), Path.Combine(dir, "SqlServerProcedures.map"), live);
        }

        /// <summary>Sends two-byte requests [id, wait] to the agent's port and returns its two-byte answers.</summary>
        public byte[] Ask(params byte[] requests)
        {
            using (var client = new TcpClient("127.0.0.1", 5151))
            {
                client.ReceiveTimeout = 30000;
                client.GetStream().Write(requests, 0, requests.Length);
                var answers = new byte[requests.Length];
                for (int read = 0; read < answers.Length; )
                    read += client.GetStream().Read(answers, read, answers.Length - read);
                return answers;
            }
        }

        public static JArray Rows(string live, string table) => (JArray)JObject.Parse(File.ReadAllText(live))[table]["rows"];

        public void Dispose()
        {
            server.Stop();
            Replicator.Stop();
            SqlConnection.ClearAllPools();
            local.Stop();
            central.Stop();
            File.Delete(LocalLive);
            File.Delete(CentralLive);
        }
    }

    public class ReplicatorTests : IClassFixture<AgentFixture>
    {
        private readonly AgentFixture agent;

        public ReplicatorTests(AgentFixture agent)
        {
            this.agent = agent;
        }

        [Fact]
        public void CatalogPullBringsTheServerItemsIntoTheLocalDatabase()
        {
            Assert.Equal(new byte[] { 1, 0 }, agent.Ask(1, 1));

            var items = AgentFixture.Rows(agent.LocalLive, "pos_Artikli");
            Assert.Equal(new[] { 1001, 1002 }, items.Select(r => (int)r[0]).OrderBy(s => s));
            Assert.Empty(AgentFixture.Rows(agent.CentralLive, "pos_Artikli"));
        }

        [Fact]
        public void ReceiptPushBringsTheLocalReceiptAndItsItemsToTheServer()
        {
            Assert.Equal(new byte[] { 5, 0 }, agent.Ask(5, 1));

            var receipt = Assert.Single(AgentFixture.Rows(agent.CentralLive, "Racun"));
            Assert.Equal(1, (int)receipt[1]);
            var items = AgentFixture.Rows(agent.CentralLive, "RacunStavka");
            Assert.Equal(2, items.Count);
            Assert.All(items, i => Assert.Equal((int)receipt[0], (int)i[0]));

            // The pointer moved past the receipt: a second push sends nothing again.
            Assert.Equal(new byte[] { 5, 0 }, agent.Ask(5, 1));
            Assert.Single(AgentFixture.Rows(agent.CentralLive, "Racun"));
        }

        [Fact]
        public void RequestsAreAnsweredWithTheirResultCodes()
        {
            // An id outside 1..9 is refused; a job asked again while it is queued or running is busy.
            Assert.Equal(new byte[] { 12, 2 }, agent.Ask(12, 1));
            Assert.Equal(new byte[] { 1, 0, 1, 3 }, agent.Ask(1, 0, 1, 0));
            Assert.True(agent.Replicator.Events[1].WaitOne(30000));
            // The central server has no catalog for job 3: nothing arrives and the job has failed.
            Assert.Equal(new byte[] { 3, 4 }, agent.Ask(3, 1));
        }
    }
}
