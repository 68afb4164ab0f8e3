using System.Linq;
using Albeno.Pos.Agent;
using Albeno.Tests.PosAgent;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// The card terminal's archive (PosTerminalArchive_Clicked) on the till with the ePay terminal (Albeno.Pos.eft.setup): a
    /// card payment logs its transaction in the till's database (SetEftTransactionDataReceived); the agent's job 6 brings it,
    /// with the payment's card data, to the setup's server, where the archive looks: it is found by its terminal id for
    /// today and its slip printed again.
    /// </summary>
    [Collection("PosTill")]
    public class PosTerminalArchiveTests
    {
        readonly TillFixture fixture;

        public PosTerminalArchiveTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ACardPaymentIsFoundByItsTerminalAndItsSlipPrintedAgain()
        {
            using (new EPayTerminal(7784))
            {
                Window till = fixture.LogOn(setup: "eft");
                till.Type("1001\n");
                till.Answer("EftPayment", "OnEnter");
                till.Answer("Paids", "^C", "^Y");
                till.Type("^P");
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.True(fixture.Until(() => fixture.Rows("pos_TrTerminalTransakcija").Any()));
                var logged = fixture.Rows("pos_TrTerminalTransakcija").Last();
                string authorization = (string)logged[7];
                var replicator = new Replicator();
                var server = new Server();
                AgentFixture.Start(replicator, server, "127.0.0.1,1533");
                try
                {
                    Assert.Equal(new byte[] { 6, 0 }, AgentFixture.Ask(6, 1));
                }
                finally
                {
                    server.Stop();
                    replicator.Stop();
                }

                // Today's archive of card payments: the choice's date is today; the terminal ids (Tab, the first one, Enter)
                // list the transaction, and Enter prints its slip again.
                int printed = fixture.Printer.Text.Length;
                till.Answer("PosTransactionArchiveChoise", "OnEnter", "Close");
                till.Answer("PosTransactionPrintLogOptional", "OnTab", "Down", "OnEnter", "Close");
                till.Answer("PosTransactionPrintLogList", "OnEnter", "Close");
                till.Press("PosTerminalArchive_Clicked");
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.True(fixture.Until(() => fixture.Printer.Text.Substring(printed).Contains(authorization)), authorization + "\n" + string.Join("\n", till.Seen()));
            }
        }
    }
}
