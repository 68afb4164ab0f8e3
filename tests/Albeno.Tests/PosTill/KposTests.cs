using System.Globalization;
using System.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// Kpos2 at the till of the Kpos setup variant (Master.buttonKposStatus_Clicked, buttonKposImport_Clicked): the
    /// customer's card and its turnover, and an order imported onto the receipt, from the back office's kpos tables, and paid.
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
            // The seed's turnover (25,000.00) with what receipts paid with the card added to it (the payment's test).
            decimal turnover = fixture.Rows("kpos_Promet", central: true).Where(r => (int)r[1] == 7001).Sum(r => (decimal)r[6]);
            Assert.Contains(turnover.ToString("N2", CultureInfo.InvariantCulture), status);
            Assert.Contains("[5.00% ... " + decimal.Round(turnover * 0.05m, 2).ToString("N2", CultureInfo.InvariantCulture) + "]", status);
            TillFixture.Quiet(till.Unexpected());
        }

        [Fact]
        public void AnOrderIsImportedOntoTheReceiptPaidAndClosedInTheBackOffice()
        {
            Window till = fixture.LogOn(setup: "Kpos");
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
    }
}