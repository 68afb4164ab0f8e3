using System;
using System.Linq;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// Internal cards in the main window (the setup with the cards server, Albeno.Pos.eft.setup, and its stand-in on 7120):
    /// a receipt paid with the card read by its alternative track (buttonCard_Clicked).
    /// </summary>
    [Collection("PosTill")]
    public class InternalCardTests
    {
        readonly TillFixture fixture;

        public InternalCardTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AReceiptIsPaidWithAnInternalCard()
        {
            var card = new CardsServer.Card { Ptr = 1, Track = Guid.NewGuid(), AlterTrack = "700001", UserPtr = 1, UserName = "Ana Anic", Balance = 5000m };
            using (new StandIns.Devices.EPayTerminal(7784))
            using (new CardsServer(7120, new[] { card }))
            {
                Window till = fixture.LogOn(setup: "eft");
                till.Type("1001\n");
                // The card's alternative track typed and Enter; the card's payment accepted (Enter).
                till.Answer("CardsAlter", "=700001", "OnEnter");
                till.Answer("Card", "buttonOk_Clicked");
                till.Press("buttonCard_Clicked");
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                // The receipt closed, paid with payment 101 (the internal card), and the amount booked on the card.
                Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
                Assert.Contains(fixture.Rows("pos_DnevniRacunFinTransakcija"), r => (int)r[2] == 101 && (decimal)r[5] == 65m);
                Assert.Equal(4935m, card.Balance);
            }
        }
    }
}
