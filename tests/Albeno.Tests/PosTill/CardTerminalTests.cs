using System.IO;
using System.Linq;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// Card payments through the card terminal (the setup with the ePay terminal, Albeno.Pos.eft.setup, and its stand-in on
    /// 7784) from the main window: the payment window's card sale, its void there, and the terminal's last transaction
    /// voided from its button (PosTerminalLastTransaction); each is logged in pos_TrTerminalTransakcija. A gift card
    /// (EnableGiftCard) is activated on the Ingenico/Bull PIN pad (Albeno.Pos.Bull.setup, its stand-in on COM3), the one
    /// terminal whose driver activates gift cards. Payments is touched on the touch screen, or typed (Alt+P) on the keyboard.
    /// </summary>
    [Collection("PosTill")]
    public class CardTerminalTests
    {
        readonly TillFixture fixture;

        public CardTerminalTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The terminal's log from its row given on: transaction id (1 sale, 10 void) and the terminal's transaction number, in order.</summary>
        string Log(int from) => string.Join(" ", fixture.Rows("pos_TrTerminalTransakcija").Skip(from).Select(r => (int)r[2] + ":" + (string)r[6]));

        [Fact]
        public void ACardPaymentIsVoidedInThePaymentWindowAndTheReceiptPaidInCash()
        {
            using (new EPayTerminal(7784))
            {
                Window till = fixture.LogOn(true, setup: "eft");
                till.Type("1001\n");
                int logged = fixture.Rows("pos_TrTerminalTransakcija").Count, saved = fixture.Rows("pos_DnevniRacunZaglavlje").Count, printed = fixture.Printer.Text.Length;
                // Card (the terminal's sale 1 of the rest, 65.00); its line chosen in the list (List, Down) and deleted: voided on
                // the terminal by the sale's number (logged as the void of 1), both slips printed; the rest paid in cash, OK.
                till.Answer("EftPayment", "OnEnter");
                till.Answer("Message", "Close");
                till.Answer("Message", "Close");
                till.Answer("Paids", "#91", "#41", "Down", "buttonDelete_Clicked", "#90", "=65", "OnEnter", "buttonOk_Clicked");
                till.Press("buttonPaids_Clicked");
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
                Assert.True(fixture.Until(() => Log(logged) == "10:1"), Log(logged));
                Assert.Equal(saved + 1, fixture.Rows("pos_DnevniRacunZaglavlje").Count);
                Assert.Equal(65m, (decimal)fixture.Rows("pos_DnevniRacunZaglavlje").Last()[7]);
                string slips = fixture.Printer.Text.Substring(printed);
                Assert.Contains("STORNO", slips);
                Assert.DoesNotContain("Платна картица", slips);
            }
        }

        [Fact]
        public void ACardSaleIsPaidAndVoidedAsTheLastTransaction()
        {
            using (new EPayTerminal(7784))
            {
                Window till = fixture.LogOn(setup: "eft");
                till.Type("1001\n");
                int logged = fixture.Rows("pos_TrTerminalTransakcija").Count;
                // Payments (Alt+P), card (Alt+C: the terminal's sale 1 of the rest, 65.00), OK (Alt+Y).
                till.Answer("EftPayment", "OnEnter");
                till.Answer("Paids", "^C", "^Y");
                till.Type("^P");
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
                Assert.Contains("Платна картица:                    65,00", fixture.Printer.Text);
                Assert.True(fixture.Until(() => Log(logged) == "1:1"), Log(logged));

                // The last transaction (sale 1, read back from the log) voided from the terminal's menu: its data confirmed.
                till.Answer("PosTerminalButtonChoice", "Down", "OnEnter");
                till.Answer("Permit", "buttonOk_Clicked");
                till.Answer("Permit", "buttonOk_Clicked");
                till.Press("buttonPosTerminalLastTransaction_Clicked");
                Assert.Contains(till.Seen(), s => s.StartsWith("Permit: Broj transakcije: 1"));
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.True(fixture.Until(() => Log(logged) == "1:1 10:2"), Log(logged));
                Assert.Contains("STORNO", fixture.Printer.Text);
            }
        }

        /// <summary>The first amount (2000) sold on the card of the bar code read (number 0000123), which the terminal activates.</summary>
        static void SellAGiftCard(Window till, BullPinPad pad)
        {
            till.Answer("TextDialog", "=6087435000012312267", "OnEnter");
            till.Answer("GiftCard", "buttonSales_Clicked");
            till.Press("buttonGiftCard_Clicked");
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            Assert.Equal(200000ul, pad.GiftCards["0000123"]);
            Assert.Equal("1", till.Read("receiptsMaster.Receipt.Items.Count"));
        }

        /// <summary>The gift card's bill paid in cash (2000).</summary>
        static void PayInCash(Window till)
        {
            till.Answer("Paids", "#90", "=2000", "OnEnter", "buttonOk_Clicked");
            till.Press("buttonPaids_Clicked");
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
        }

        [Fact]
        public void AGiftCardIsActivatedOnTheTerminalAndSoldOnTheReceipt()
        {
            using (var pad = new BullPinPad(Path.Combine(Directory.GetCurrentDirectory(), "COM3")))
            {
                Window till = fixture.LogOn(true, setup: "Bull");
                int saved = fixture.Rows("pos_DnevniRacunZaglavlje").Count;
                // The first amount (2000) sold: the card's bar code (serial, number 0000123, valid from 12/26) read, the card
                // activated on the terminal until 12/31; the gift card item (static item 5626: 9001) on the receipt for 2000, which
                // the bill's discount (10 % from 1000) leaves out.
                SellAGiftCard(till, pad);
                Assert.Equal("2000.00", till.Read("receiptsMaster.Receipt.Total"));

                PayInCash(till);
                Assert.Equal(saved + 1, fixture.Rows("pos_DnevniRacunZaglavlje").Count);
                Assert.Equal(2000m, (decimal)fixture.Rows("pos_DnevniRacunZaglavlje").Last()[7]);
                Assert.Contains(fixture.Rows("pos_DnevniRacunStavka"), r => (int)r[3] == 9001 && (decimal)r[13] == 2000m);
                // Signed under its own rate (А, 0 %).
                Assert.Contains("Poklon kartica (А)", (string)fixture.Rows("esir_Zurnal").Last()[6]);

                // The same card again: the terminal declines it, the till says so and puts no line on the receipt.
                till.Answer("TextDialog", "=6087435000012312267", "OnEnter");
                till.Answer("GiftCard", "buttonSales_Clicked");
                till.Answer("Message", "Close");
                till.Press("buttonGiftCard_Clicked");
                TillFixture.Quiet(till.Unexpected());
                Assert.Contains(till.Seen(), s => s.StartsWith("Message:") && s.Contains("ODBIJENO"));
                Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
                Assert.Equal(200000ul, pad.GiftCards["0000123"]);
            }
        }

        /// <summary>The till's loyalty customers sign in (TillFixture.LoyaltySignIn), and the sector's card payment
        /// (pos_NaciniPlacanja 251) asks for their card (LoyaltyKarticaObavezna).</summary>
        void LoyaltyConditioned(bool conditioned) => fixture.ChangeData(false, tables =>
        {
            TillFixture.LoyaltySignIn(tables, conditioned);
            TillFixture.Table(tables, "pos_NaciniPlacanja")["rows"].First(r => (int)r[0] == 251)[7] = conditioned;
        });

        [Fact]
        public void AGiftCardIsSoldWithTheLoyaltyCardThatTheCardPaymentAsksFor()
        {
            LoyaltyConditioned(true);
            try
            {
                using (var pad = new BullPinPad(Path.Combine(Directory.GetCurrentDirectory(), "COM3")))
                {
                    Window till = fixture.LogOn(true, setup: "Bull");
                    // Loyalty, its first choice, the card typed in the card dialog: signed in on the receipt.
                    till.Answer("LoyaltyButtonChoice", "OnEnter");
                    till.Answer("CardDialog", "=1000009", "OnEnter");
                    till.Press("buttonLoyalty_Clicked");
                    TillFixture.Quiet(till.Unexpected());
                    Assert.Equal("True", till.Read("receiptModifiersManager.IsActive"));

                    SellAGiftCard(till, pad);
                    PayInCash(till);
                    Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
                }
            }
            finally
            {
                LoyaltyConditioned(false);
            }
        }
    }
}
