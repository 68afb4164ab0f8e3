using System.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// Kpos2 at the till of the Kpos setup variant (Master.buttonKposStatus_Clicked, buttonKposImport_Clicked): the
    /// customer's card and its turnover, and an order imported onto the receipt, from the back office's kpos tables.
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
            Assert.Contains("25,000.00", status);
            Assert.Contains("[5.00% ... 1,250.00]", status);
            TillFixture.Quiet(till.Unexpected());
        }

        [Fact]
        public void AnOrderIsImportedOntoTheReceipt()
        {
            Window till = fixture.LogOn(setup: "Kpos");
            till.Answer("KposCard", "=700123\n");
            till.Answer("Kpos2Select", "=500017", "OnEnter");
            till.Press("buttonKposImport_Clicked");
            TillFixture.Quiet(till.Unexpected());
            Assert.Equal("269.99", till.Read("receiptsMaster.Receipt.Total"));
            Assert.Equal("Kupac Kpos d.o.o.", till.Read("receiptsMaster.Receipt.Kpos2.Card.Name"));
        }
    }
}
