using System.Linq;
using Albeno.Pos.Agent;
using Albeno.Tests.PosAgent;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>The agent (017) beside the till: what it brings from the central is sold in the main window, and what the till
    /// saved reaches the central.</summary>
    [Collection("PosTill")]
    public class AgentTests
    {
        readonly TillFixture fixture;

        public AgentTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AnItemAddedOnTheCentralIsSoldAtTheTillAfterJob1AndItsReceiptReachesTheCentralWithJob5()
        {
            Window till = fixture.LogOn();
            till.Answer("MessageAlert", "Close");
            till.Type("1003\n");
            Assert.Contains(till.Seen(), s => s.StartsWith("MessageAlert:"));

            var replicator = new Replicator();
            var server = new Server();
            AgentFixture.Start(replicator, server, "127.0.0.1,1533");
            try
            {
                Assert.Equal(new byte[] { 1, 0 }, AgentFixture.Ask(1, 1));
                till.Type("1003\n");
                Assert.Equal("49.99", till.Read("receiptsMaster.Receipt.Total"));
                var header = fixture.PayCash(till, "50");
                Assert.Equal(49.99m, (decimal)header[7]);

                Assert.Equal(new byte[] { 5, 0 }, AgentFixture.Ask(5, 1));

                var receipt = Assert.Single(fixture.Rows("Racun", true), r => (string)r[2] == (string)header[1]);
                Assert.Equal(1003, (int)Assert.Single(fixture.Rows("RacunStavka", true), i => (int)i[0] == (int)receipt[0])[2]);
            }
            finally
            {
                server.Stop();
                replicator.Stop();
            }
        }
    }
}
