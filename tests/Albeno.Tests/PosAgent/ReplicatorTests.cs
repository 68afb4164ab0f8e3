using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Albeno.Pos;
using Albeno.Pos.Agent;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.PosAgent
{
    /// <summary>The till's local database where the till looks for it (the stand-in on port 1433), the central one (a stand-in
    /// on a free port), the agent's replicator and request server joined as Service.DelayedStart joins them, and till 1's
    /// data layer (Host) on the local database, its clerk logged on.</summary>
    public sealed class AgentFixture : IDisposable
    {
        public readonly string LocalLive = Live(), CentralLive = Live();
        public readonly Replicator Replicator = new Replicator();
        private readonly Server server = new Server();
        private readonly StandIns.SqlServer.SqlServer local, central;
        internal readonly Host Host;

        public AgentFixture()
        {
            // Another test run on this machine may hold the port for a while: wait for it.
            for (int attempt = 0; local == null; attempt++)
            {
                try { local = StandIn(1433, LocalLive); }
                catch (SocketException) when (attempt < 120) { Thread.Sleep(1000); }
            }
            central = StandIn(0, CentralLive);
            Start(Replicator, server, "127.0.0.1," + central.Port);
            Host = NewHost();
            Setup.Initialize(Host.ConnectionString);
            Assert.Null(Host.Logon("1111", 0));
            ReceiptObjectsFactory.Initialize(Fiscals.Get("fp000", null, null, null), null);
        }

        /// <summary>The agent on the till's local database (127.0.0.1:1433) and the central one, started as Service.DelayedStart starts it.</summary>
        internal static void Start(Replicator replicator, Server server, string central)
        {
            replicator.ServerDatabaseServerName = central;
            replicator.LocalDatabaseConnectionString = "data source=127.0.0.1;initial catalog=hubie_pos;user id=posnet;password=pos";
            replicator.Unit = 1;
            // The agent's own log (Sql, read once from the setup) goes to the local instance.
            typeof(Replicator).Assembly.GetType("Albeno.Pos.Agent.Sql").GetField("_getConnectionString", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, replicator.LocalDatabaseConnectionString);
            server.LocalAddress = "127.0.0.1";
            Assert.True(replicator.Start(server, 1) && server.Start(replicator));
        }

        /// <summary>Till 1's data layer as the till's start makes it: the static items read before anyone logs on.</summary>
        internal Host NewHost()
        {
            IPosConfiguration configuration = new PosConfigurationManagerFactory().Create().Create();
            configuration.PosNumber = 1;
            var host = new Host(configuration, null, null, null, null, null);
            Assert.Null(host.GetStaticItems());
            return host;
        }

        internal static string Live() => Path.Combine(Path.GetTempPath(), "agent-test-" + Guid.NewGuid().ToString("N") + ".json");

        internal static StandIns.SqlServer.SqlServer StandIn(int port, string live)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            return new StandIns.SqlServer.SqlServer(port, Path.Combine(dir, "SqlServerData.json"), Path.Combine(dir, "SqlServerProcedures.map"), live);
        }

        /// <summary>Sends two-byte requests [id, wait] to the agent's port and returns its two-byte answers.</summary>
        public static byte[] Ask(params byte[] requests)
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

        /// <summary>An item of the till's catalog as the till records it (Host.Record, type 1); null when the till has none.</summary>
        internal ReceiptRecord Record(int ptr)
        {
            var record = ReceiptObjectsFactory.Instance.CreateRecord();
            return Host.Record(record, ReceiptObjectsFactory.Instance.CreateItem(), 1, ptr, null, 0) == null ? record : null;
        }

        /// <summary>A receipt paid at the till and saved as the till saves it (Host.Draft).</summary>
        internal void Sell(decimal total, Payment payment, params ReceiptRecord[] records)
        {
            var draft = new Draft();
            foreach (var r in records)
                draft.Items.Add(new DraftItem(r.Ptr, r.Fiscal, 1, r.Price, 0, r.Ptr, r.Tariff, 0, DateTime.Now, 0, DateTime.MinValue));
            draft.Items.Total = total;
            draft.Payments.Add(payment);
            Assert.Null(Host.Draft(draft, false, false, null));
        }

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

        private JArray Central(string table) => AgentFixture.Rows(agent.CentralLive, table);

        private JArray Local(string table) => AgentFixture.Rows(agent.LocalLive, table);

        [Fact]
        public void Job1BringsAnItemAddedOnTheCentralIntoTheTillsCatalog()
        {
            Assert.Null(agent.Record(1003));

            Assert.Equal(new byte[] { 1, 0 }, AgentFixture.Ask(1, 1));

            var yoghurt = agent.Record(1003);
            Assert.Equal("Jogurt 180g", yoghurt.Fiscal.Name);
            Assert.Equal(49.99m, yoghurt.Price);
            Assert.Equal(2, yoghurt.Tariff);
        }

        [Fact]
        public void Job2BringsTheCentralsTaxRatesAndPrices()
        {
            Assert.Equal(new byte[] { 2, 0 }, AgentFixture.Ask(2, 1));

            Assert.Equal(149.99m, agent.Record(1002).Price);
            Assert.Contains(Local("pos_StopePDV"), r => (int)r[0] == 4 && (string)r[1] == "G");
        }

        [Fact]
        public void Job3BringsAClerkWhoThenLogsOnAtTheTill()
        {
            var host = agent.NewHost();
            Assert.NotNull(host.Logon("3333", 0));

            Assert.Equal(new byte[] { 3, 0 }, AgentFixture.Ask(3, 1));

            Assert.Null(host.Logon("3333", 0));
            Assert.Equal("Milic Milan", host.User.Name);
        }

        [Fact]
        public void Job4BringsTheCentralsStaticItemsThatTheTillReadsAtItsStart()
        {
            Assert.Equal(new byte[] { 4, 0 }, AgentFixture.Ask(4, 1));

            Assert.Equal("MLP", agent.NewHost().StaticItems[StaticItemType.EnableLogTimeline].Value);
        }

        [Fact]
        public void Job5BringsAReceiptPaidAtTheTillWithItsItemsAndPaymentsToTheCentralOnce()
        {
            var bread = agent.Record(1001);
            agent.Sell(130m, new Payment(1, 130m, PaymentType.Cash), bread, bread);

            Assert.Equal(new byte[] { 5, 0 }, AgentFixture.Ask(5, 1));

            var receipt = Assert.Single(Central("Racun"), r => (decimal)r[8] == 130m);
            Assert.Equal(2, Central("RacunStavka").Count(i => (int)i[0] == (int)receipt[0] && (int)i[2] == 1001));
            Assert.Equal(130m, (decimal)Assert.Single(Central("RacunFinTransakcija"), p => (int)p[0] == (int)receipt[0])[3]);

            // The pointer moved past the receipt: a second push sends nothing again.
            int receipts = Central("Racun").Count;
            Assert.Equal(new byte[] { 5, 0 }, AgentFixture.Ask(5, 1));
            Assert.Equal(receipts, Central("Racun").Count);
        }

        [Fact]
        public void Job6BringsTheCardDataOfAPaymentToTheCentral()
        {
            var tags = new PaymentMethod.TagCollection();
            tags.Add(new PaymentMethod.Tag(146, "Broj kartice", string.Empty));
            var milk = agent.Record(1002);
            var card = new Payment(3, milk.Price, PaymentType.Card) { Tags = new Payment.TagCollection(tags) };
            card.Tags[0].Buffer = "411111******1111";
            agent.Sell(milk.Price, card, milk);

            Assert.Equal(new byte[] { 6, 0 }, AgentFixture.Ask(6, 1));

            var analytics = Assert.Single(Central("RacunFinTransAnalitika"));
            var data = Assert.Single(Central("RacunFinTransAnaPodatak"));
            Assert.Equal((int)analytics[0], (int)data[0]);
            Assert.Equal("411111******1111", (string)data[2]);
        }

        [Fact]
        public void Job7BringsTheTillsCashDepositToTheCentral()
        {
            Assert.Null(agent.Host.SetDeposit(1, 5000m, agent.Host.User.Ptr, null));

            Assert.Equal(new byte[] { 7, 0 }, AgentFixture.Ask(7, 1));

            var deposit = Assert.Single(Central("Kolekcija"));
            Assert.Equal(5000m, (decimal)deposit[4]);
        }

        [Fact]
        public void Job8BringsTheTillsTimelineToTheCentralAndPurgesIt()
        {
            Assert.Null(agent.Host.LogPosTimeline(1, "Prijava kasira", "LOGON", "0", DateTime.Now, null, null, -1));
            Assert.Single(Local("pos_LogPosTimeline"));

            Assert.Equal(new byte[] { 8, 0 }, AgentFixture.Ask(8, 1));

            Assert.Equal("Prijava kasira", (string)Assert.Single(Central("LogPosTimeline"))[2]);
            Assert.Empty(Local("pos_LogPosTimeline"));
        }

        [Fact]
        public void Job8SendsTheTimelineAgainWhenTheConnectionDropsAtTheCommit()
        {
            Assert.Null(agent.Host.LogPosTimeline(1, "Odjava kasira", "LOGOFF", "0", DateTime.Now, null, null, -1));
            // The agent keeps its time to the second: the push comes in a later second than the row.
            Thread.Sleep(1000);
            string central = agent.Replicator.ServerDatabaseServerName;
            // Centrals of their own, so that the fixture's central keeps only what the other jobs send.
            string dropped = AgentFixture.Live(), reached = AgentFixture.Live();
            var first = AgentFixture.StandIn(0, dropped);
            var second = AgentFixture.StandIn(0, reached);
            var relay = new TcpListener(IPAddress.Loopback, 0);
            relay.Start();
            // The central's connection is cut when the agent asks it to commit (a TDS transaction manager request, type 7).
            new Thread(() =>
            {
                try
                {
                    using (TcpClient till = relay.AcceptTcpClient(), server = new TcpClient("127.0.0.1", first.Port))
                    {
                        new Thread(() => { try { server.GetStream().CopyTo(till.GetStream()); } catch (Exception) { } }) { IsBackground = true }.Start();
                        var header = new byte[8];
                        while (Read(till.GetStream(), header))
                        {
                            var body = new byte[(header[2] << 8 | header[3]) - 8];
                            if (!Read(till.GetStream(), body) || header[0] == 0x0E && BitConverter.ToUInt16(body, BitConverter.ToInt32(body, 0)) == 7) break;
                            server.GetStream().Write(header, 0, 8);
                            server.GetStream().Write(body, 0, body.Length);
                        }
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            try
            {
                agent.Replicator.ServerDatabaseServerName = "127.0.0.1," + ((IPEndPoint)relay.LocalEndpoint).Port;
                Assert.Equal(new byte[] { 8, 4 }, AgentFixture.Ask(8, 1));

                agent.Replicator.ServerDatabaseServerName = "127.0.0.1," + second.Port;
                Assert.Equal(new byte[] { 8, 0 }, AgentFixture.Ask(8, 1));
                Assert.Equal("Odjava kasira", (string)Assert.Single(AgentFixture.Rows(reached, "LogPosTimeline"))[2]);
            }
            finally
            {
                agent.Replicator.ServerDatabaseServerName = central;
                relay.Stop();
                first.Stop();
                second.Stop();
                File.Delete(dropped);
                File.Delete(reached);
            }
        }

        private static bool Read(Stream stream, byte[] bytes)
        {
            for (int read = 0, n; read < bytes.Length; read += n)
                if ((n = stream.Read(bytes, read, bytes.Length - read)) <= 0) return false;
            return true;
        }

        [Fact]
        public void Job9CopiesTheReceiptsTheCentralLacksOnceAndRecordsTheBackup()
        {
            agent.Sell(65m, new Payment(1, 65m, PaymentType.Cash), agent.Record(1001));

            Assert.Equal(new byte[] { 9, 0 }, AgentFixture.Ask(9, 1));

            var receipt = Assert.Single(Central("Racun"), r => (decimal)r[8] == 65m);
            Assert.Single(Central("RacunStavka"), i => (int)i[0] == (int)receipt[0]);
            Assert.NotEmpty(Local("agent_Backup"));
            // Job 5 finds the receipt on the central by its GUID and sends it no second time.
            Assert.Equal(new byte[] { 5, 0 }, AgentFixture.Ask(5, 1));
            Assert.Single(Central("Racun"), r => (decimal)r[8] == 65m);
        }

        [Fact]
        public void RequestsAreAnsweredWithTheirResultCodes()
        {
            // An id outside 1..9 is refused; a job asked again while it is queued or running is busy.
            Assert.Equal(new byte[] { 12, 2 }, AgentFixture.Ask(12, 1));
            Assert.Equal(new byte[] { 2, 0, 2, 3 }, AgentFixture.Ask(2, 0, 2, 0));
            Assert.True(agent.Replicator.Events[2].WaitOne(30000));
        }

        [Fact]
        public void ASessionStoppedByTheServerAndByItsLeavingClientAtOnceIsClosedOnce()
        {
            // Server.Stop and OnReceive (the client closed) stop the same session on two threads.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int failed = 0;
            for (int i = 0; i < 200; i++)
                using (var client = new TcpClient())
                {
                    client.Connect((IPEndPoint)listener.LocalEndpoint);
                    var session = new Albeno.Pos.Agent.Session(listener.AcceptSocket());
                    var go = new ManualResetEvent(false);
                    var stops = Enumerable.Range(0, 2).Select(_ => new Thread(() =>
                    {
                        go.WaitOne();
                        try { session.Stop(); } catch (NullReferenceException) { Interlocked.Increment(ref failed); }
                    })).ToList();
                    stops.ForEach(t => t.Start());
                    go.Set();
                    stops.ForEach(t => t.Join());
                    Assert.Null(session.Socket);
                }
            listener.Stop();
            Assert.Equal(0, failed);
        }
    }
}
