using System.Linq;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// Card payments through the card terminal (the setup with the ePay terminal, Albeno.Pos.eft.setup, and its stand-in on
    /// 7784) from the main window: the payment window's card sale, its void there, and the terminal's last transaction
    /// voided from its button (PosTerminalLastTransaction); each is logged in pos_TrTerminalTransakcija.
    /// </summary>
    [Collection("PosTill")]
    public class CardTerminalTests
    {
        readonly TillFixture fixture;

        public CardTerminalTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The terminal's log: transaction id (1 sale, 10 void) and the terminal's transaction number, in order.</summary>
        string Log() => string.Join(" ", fixture.Rows("pos_TrTerminalTransakcija").Select(r => (int)r[2] + ":" + (string)r[6]));

        [Fact]
        public void ACardSaleIsPaidAndVoidedAsTheLastTransaction()
        {
            using (new EPayTerminal(7784))
            {
                Window till = fixture.LogOn(setup: "eft");
                till.Type("1001\n");
                // Card (the terminal's sale 1 of the rest, 65.00), OK.
                till.Answer("EftPayment", "OnEnter");
                till.Answer("Paids", "#91", "buttonOk_Clicked");
                till.Press("buttonPaids_Clicked");
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
                Assert.Contains("Платна картица:                    65,00", fixture.Printer.Text);
                Assert.True(fixture.Until(() => Log() == "1:1"), Log());

                // The last transaction (sale 1, read back from the log) voided from the terminal's menu: its data confirmed.
                till.Answer("PosTerminalButtonChoice", "Down", "OnEnter");
                till.Answer("Permit", "buttonOk_Clicked");
                till.Answer("Permit", "buttonOk_Clicked");
                till.Press("buttonPosTerminalLastTransaction_Clicked");
                Assert.Contains(till.Seen(), s => s.StartsWith("Permit: Broj transakcije: 1"));
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.True(fixture.Until(() => Log() == "1:1 10:2"), Log());
                Assert.Contains("STORNO", fixture.Printer.Text);
            }
        }
    }
}
