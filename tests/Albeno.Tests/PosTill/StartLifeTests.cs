using System.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// StartLife in the main window of the demo till, on the LifeStart stand-in at 127.0.0.1:8099 as the seed's static items
    /// 8252-8257 name it (the service item 1002): the loyalty button's LIFE START, the card typed and its balance confirmed, the bill paid in cash with
    /// no top-up, its points sent after the sale and logged; the bread refunded by receipt (additional button 124) takes its
    /// points back.
    /// </summary>
    [Collection("PosTill")]
    public class StartLifeTests
    {
        readonly TillFixture fixture;

        public StartLifeTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void PointsOfASaleAreSentAndLoggedAndARefundTakesThemBack()
        {
            string number = SaleAndRefund(fixture.LogOn());
            string receipt = (string)fixture.Rows("pos_DnevniRacunZaglavlje").Last(h => (string)h[3] == number)[1];
            var rows = fixture.Rows("pos_RacunZaglavljeStartLife");
            var sale = rows[rows.Count - 2];
            var refund = rows.Last();
            Assert.Equal(new object[] { receipt, "4400", 204.99m, "4400", -65m }, new object[] { (string)sale[1], (string)sale[11], (decimal)sale[13], (string)refund[11], (decimal)refund[13] });
        }

        string SaleAndRefund(Window till)
        {
            using (var service = new StandIns.Services.LifeStart(8099, "till", "secret"))
            {
                service.Points["4400"] = 100m;
                till.Type("1001\n1002\n");
                // The seed's ProfitApp puts its two choices before LIFE START.
                till.Answer("LoyaltyButtonChoice", "Down", "Down", "OnEnter");
                till.Answer("ManualCodeNumeric", "=4400", "buttonOk_Clicked");
                till.Answer("CardInfoStartLife", "buttonOk_Clicked");
                till.Type("^Y");
                Assert.Equal("100", till.Read("cardInfoStartLife.Buffer.LifeAmount").Split('.')[0]);

                string number = till.Read("host.User.Point.Receipt");
                till.Answer("StartLifePayment", "OnEscape");
                fixture.PayCash(till, "204.99");
                Assert.Equal(304.99m, service.Points["4400"]);

                // Another receipt's cash in the drawer, then the bread of the first returned.
                till.Type("1002\n");
                fixture.PayCash(till, "139.99");
                till.Answer("Backs", "=" + number, "OnEnter", "=1", "OnEnter", "OnYes");
                till.Answer("Permit", "buttonOk_Clicked");
                till.Answer("PredefinedListTextBoxInput", "=101010101", "OnEnter");
                MainWindowJobsTests.Additional(till, 124);
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.Equal(239.99m, service.Points["4400"]);
                return number;
            }
        }
    }
}
