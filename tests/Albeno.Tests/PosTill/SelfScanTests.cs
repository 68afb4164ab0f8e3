using System.Linq;
using Albeno.Pos.Hosts;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// A self-scanned basket taken over in the main window (Master.SelfScan_Clicked): the customer's loyalty card
    /// identified, the basket's header and items read from the back office's self-scan tables (SCO/SCO.cs), the items
    /// put on the receipt; a basket given up is open again; at the paid receipt's close the basket is handed back (sp_InsertSelfScanTransactionOut) and
    /// cannot be taken over again. The back office shows the button (static item EnableSelfScan 1) for the test.
    /// </summary>
    [Collection("PosTill")]
    public class SelfScanTests
    {
        readonly TillFixture fixture;

        public SelfScanTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        void SelfScanShown(string value) => fixture.ChangeData(false, tables => ((JArray)TillFixture.Table(tables, "pos_StaticneStavke")["rows"]).First(r => (int)r[0] == (int)StaticItemType.EnableSelfScan)[2] = value);

        [Fact]
        public void ABasketIsTakenOverByTheCustomersCardGivenUpTakenOverAgainPaidAndHandedBack()
        {
            SelfScanShown("1");
            try
            {
                TakenOverGivenUpPaidAndHandedBack();
            }
            finally
            {
                SelfScanShown("0");
            }
        }

        void TakenOverGivenUpPaidAndHandedBack()
        {
            Window till = fixture.LogOn();
            till.Answer("CardDialog", "=1000009", "OnEnter");
            till.Press("SelfScan_Clicked");
            Assert.Equal("204.99", till.Read("receiptsMaster.Receipt.Total"));
            Assert.Equal("SelfScan", till.Read("receiptsMaster.IsSelfScan"));

            // A second press in self-scan mode gives the basket up (sp_CancelSelfScanTransactionHeader): it is open again.
            till.Answer("Permit", "buttonOk_Clicked");
            till.Press("SelfScan_Clicked");
            Assert.Equal("None", till.Read("receiptsMaster.IsSelfScan"));
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
            till.Answer("CardDialog", "=1000009", "OnEnter");
            till.Press("SelfScan_Clicked");
            Assert.Equal("204.99", till.Read("receiptsMaster.Receipt.Total"));

            fixture.PayCash(till, "205");
            var handedBack = fixture.Rows("ss_ScanOut", central: true).Last();
            Assert.Equal(1L, (long)handedBack[4]);
            Assert.Equal("1000009", (string)fixture.Rows("pos_RacunBod").Last()[1]);

            // The basket is closed: the card finds none now.
            till.Answer("CardDialog", "=1000009", "OnEnter");
            till.Press("SelfScan_Clicked");
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
            TillFixture.Quiet(till.Thrown());
        }
    }
}
