using System.Globalization;
using System.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// Kpos2 at the till of the Kpos setup variant (Master.buttonKposStatus_Clicked, buttonKposImport_Clicked): the
    /// customer's card and its turnover, and an order imported onto the receipt, from the back office's kpos tables, and
    /// paid (in full or with the card's credit as a discount) from Payments, touched on the touch screen.
    /// </summary>
    [Collection("PosTill")]
    public class KposTests
    {
        readonly TillFixture fixture;

        public KposTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheCardsStatusShowsItsTurnoverAndTheDiscountItEarns()
        {
            Window till = fixture.LogOn(setup: "Kpos");
            till.Answer("KposCard", "=700123\n");
            till.Answer("KposCard2", "buttonNo_Clicked");
            till.Press("buttonKposStatus_Clicked");
            string status = till.Seen().Single(s => s.StartsWith("KposCard2:"));
            // The seed's turnover (25,000.00) with what receipts paid with the card added to it (the payments' tests).
            decimal turnover = fixture.Rows("kpos_Promet", central: true).Where(r => (int)r[1] == 7001).Sum(r => (decimal)r[6]);
            Assert.Contains(turnover.ToString("N2", CultureInfo.InvariantCulture), status);
            Assert.Contains("[5.00% ... " + decimal.Round(turnover * 0.05m, 2).ToString("N2", CultureInfo.InvariantCulture) + "]", status);
            TillFixture.Quiet(till.Unexpected());
        }

        [Fact]
        public void AnOrderIsImportedOntoTheReceiptPaidAndClosedInTheBackOffice()
        {
            Window till = fixture.LogOn(true, setup: "Kpos");
            int saved = fixture.Rows("pos_DnevniRacunZaglavlje").Count;
            till.Answer("KposCard", "=700123\n");
            till.Answer("Kpos2Select", "=500017", "OnEnter");
            till.Press("buttonKposImport_Clicked");
            TillFixture.Quiet(till.Unexpected());
            Assert.Equal("269.99", till.Read("receiptsMaster.Receipt.Total"));
            Assert.Equal("Kupac Kpos d.o.o.", till.Read("receiptsMaster.Receipt.Kpos2.Card.Name"));

            // The card's discount declined: the order paid in full in cash, its amount added to the card's turnover.
            till.Answer("Permit", "buttonCancel_Clicked");
            till.Answer("Paids", "=270", "OnEnter", "buttonOk_Clicked");
            till.Press("buttonPaids_Clicked");
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
            Assert.Equal(saved + 1, fixture.Rows("pos_DnevniRacunZaglavlje").Count);
            Assert.Equal(269.99m, (decimal)fixture.Rows("pos_DnevniRacunZaglavlje").Last()[7]);
            Assert.Equal(269.99m, (decimal)fixture.Rows("esir_Zurnal").Last()[5]);
            Assert.Contains("269,99", fixture.Printer.Text);
            var order = fixture.Rows("kpos_Dokument", central: true).Single(r => (long)r[0] == 500017);
            Assert.True((bool)order[13]);
            Assert.False((bool)order[10]);
            Assert.Equal(269.99m, (decimal)fixture.Rows("kpos_Promet", central: true).Last()[6]);
        }

        [Fact]
        public void TheCardsCreditTakenAsDiscountIsPrintedAndBookedAsUsedTurnover()
        {
            // Order 18 (279.98) for the card whose turnover (25,000.00 and more, 5 %) earns a credit above the order's amount:
            // the order gets the setup's highest discount (kpos off, 90 %), the credit's share used is the discount's 20-fold.
            Window till = fixture.LogOn(true, setup: "Kpos");
            int printed = fixture.Printer.Text.Length;
            till.Answer("KposCard", "=700123\n");
            till.Answer("Kpos2Select", "=500018", "OnEnter");
            till.Press("buttonKposImport_Clicked");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("KposOption", "buttonYes_Click");
            till.Answer("Paids", "=30", "OnEnter", "buttonOk_Clicked");
            till.Press("buttonPaids_Clicked");
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            Assert.Equal(28.00m, (decimal)fixture.Rows("pos_DnevniRacunZaglavlje").Last()[7]);
            // The turnover booked: the order's amount, the part of the card's turnover the discount used and the discount.
            var turnover = fixture.Rows("kpos_Promet", central: true).Last();
            Assert.Equal(new[] { 279.98m, 5039.60m, 251.98m }, new[] { (decimal)turnover[6], (decimal)turnover[7], (decimal)turnover[8] });
            // The card's slip after the receipt, with the discount given.
            Assert.True(fixture.Until(() => fixture.Printer.Text.Substring(printed).Contains("KP-7001")));
            Assert.Contains("251.98", fixture.Printer.Text.Substring(printed).Split(new[] { "KP-7001" }, 2, System.StringSplitOptions.None)[1]);
        }
    }
}
