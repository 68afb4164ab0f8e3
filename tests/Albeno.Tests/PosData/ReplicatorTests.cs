using System;
using System.Net;
using System.Net.Sockets;
using Albeno.Pos;
using Albeno.Pos.Hosts;
using Albeno.Pos.Replicator;
using Albeno.Tests.Support;
using Xunit;

namespace Albeno.Tests.PosData
{
    [Collection("PosData")]
    public class ReplicatorTests
    {
        private readonly PosDatabase database;

        public ReplicatorTests(PosDatabase database)
        {
            this.database = database;
        }

        [Fact]
        public void CardReceiptIsPostedAndQueuedWhenTheReplicatorIsDown()
        {
            var host = database.NewHost();
            Assert.Null(host.Logon("1111", 0));
            var track = Guid.NewGuid();
            host.Carder = new Carder("http://127.0.0.1:1/") { Card = new Albeno.Pos.CardsServer.Card { Track = track } };
            var draft = new Draft { GuidHeaderReceipt = Guid.NewGuid() };
            draft.Items.Total = 230m;

            int port = Ports.Free();
            var manager = new ReplicatorManager(host, new ReplicatorConfiguration("http://127.0.0.1:" + port, 5000, "api/racun", "demo-key"));
            using (var replicator = new StandIns.Services.Replicator(port, "demo-key"))
            {
                manager.Execute(draft);
                Assert.Equal(track.ToString(), (string)replicator.Receipts[0]["zapisNaKartici"]);
                Assert.Equal(230m, (decimal)replicator.Receipts[0]["krajnjiIznosRacuna"]);
            }
            Assert.DoesNotContain(draft.GuidHeaderReceipt.ToString(), database.Tables());

            using (var taken = new Socket(AddressFamily.InterNetwork, SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp))
            {
                // Bound and not listening: the replicator is down.
                taken.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                var down = new ReplicatorManager(host, new ReplicatorConfiguration("http://127.0.0.1:" + ((IPEndPoint)taken.LocalEndPoint).Port, 5000, "api/racun", "demo-key"));
                down.Execute(draft);
            }
            Assert.Contains(draft.GuidHeaderReceipt.ToString(), database.Tables());
        }
    }
}
