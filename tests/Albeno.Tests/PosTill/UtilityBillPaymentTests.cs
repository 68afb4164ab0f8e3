using System.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// A payee's slip read by the utility bill payment button (buttonHUB3_Clicked) is paid as a HUB3 session of one order:
    /// its ZID from sp_GetZID, the order stored with sp_InsertSesijaNalog, then checked by the HUB3 host that static item
    /// EnableUtilityBillPayment names (address:port). No HUB3 host answers there (its client talks only TLS with the default
    /// certificate check), so the check's failure is shown and stored with the order.
    /// </summary>
    [Collection("PosTill")]
    public class UtilityBillPaymentTests
    {
        readonly TillFixture fixture;

        public UtilityBillPaymentTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheSlipReadIsStoredAsAnOrderOfASessionAndChecked()
        {
            Window till = fixture.LogOn();
            int orders = fixture.Rows("pos_SesijaNalog").Count;
            // INFOSTAN (the second payee): reference 16 digits, amount 7 in hundredths, 2 more.
            till.Answer("UbpPayeeList", "Down", "'1234567890123456001234500", "OnEnter");
            till.Answer("Message", "Close");
            till.Press("buttonHUB3_Clicked");
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            Assert.Contains(till.Seen(), s => s.StartsWith("Message:") && s.Contains("Server communication error"));

            var order = fixture.Rows("pos_SesijaNalog").Skip(orders).Single();
            var session = fixture.Rows("pos_SesijaNalogZaglavlje").Last();
            Assert.Equal((string)session[0], (string)order[1]);
            Assert.Equal(123.45m, (decimal)order[4]);
            Assert.Equal("JKP Infostan tehnologije", (string)order[8]);
            Assert.Equal("123456789001-23456-1", (string)order[13]);
            Assert.Equal("289", (string)order[14]);
            // The session's ZID is the till's next (sp_GetZID), on the session and, after the refused check, on the order.
            Assert.Equal("1000101001000000000001", (string)session[3]);
            Assert.Equal("1000101001000000000001", (string)order[18]);
            Assert.Equal(1, (int)order[16]);
        }
    }
}
