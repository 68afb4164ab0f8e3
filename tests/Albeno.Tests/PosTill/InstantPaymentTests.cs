using System.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// The instant (QR code) payment from the main window of the demo till: in the payment window (Alt+P), Card (Alt+C) and the card list's
    /// instant payment (the seed's payment 650, the till's InstantPlacanjePosTransakcija, its terminal id eft.TID) open its
    /// dialog; the bill's rest and the customer's QR code go to the InstantPayment stand-in at static item 6576 (127.0.0.1:8092).
    /// </summary>
    [Collection("PosTill")]
    public class InstantPaymentTests
    {
        readonly TillFixture fixture;

        public InstantPaymentTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void AQrPaymentIsApprovedAndTheReceiptPaidAndSaved()
        {
            using (new StandIns.Services.InstantPayment(8092))
            {
                Window till = fixture.LogOn();
                till.Type("1001\n");
                int printed = fixture.Printer.Text.Length;
                // Enter takes the bill's rest (65.00), Scan, then the QR code as the keyboard reader types it.
                till.Answer("InstantPayment", "OnEnter", "#835", "'QR-CODE-OF-THE-CUSTOMER\r");
                till.Answer("Paids", "^C", "Down", "^Y");
                till.Type("^P");
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
                var header = fixture.Rows("pos_DnevniRacunZaglavlje").Last();
                var paid = fixture.Rows("pos_DnevniRacunFinTransakcija").Last();
                Assert.Equal(new object[] { 65m, (long)header[0], 650, 65m }, new object[] { (decimal)header[7], (long)paid[1], (int)paid[2], (decimal)paid[5] });
                // The slip of the payment with the service's credit transfer id, and the signed receipt paid by instant payment.
                string slips = fixture.Printer.Text.Substring(printed);
                Assert.Contains("CT00000001", slips);
                Assert.Contains("Инстант плаћање:", slips);
            }
        }
    }
}
