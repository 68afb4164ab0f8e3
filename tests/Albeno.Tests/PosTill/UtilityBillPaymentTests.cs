using System;
using System.IO;
using System.Linq;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// A payee's slip read by the utility bill payment button (buttonHUB3_Clicked) is paid as a HUB3 session of one order:
    /// its ZID from sp_GetZID, the order stored with sp_InsertSesijaNalog, checked and the session authorized by the HUB3
    /// host that static item EnableUtilityBillPayment names (the HUB3 stand-in on 127.0.0.1:5161, its certificate trusted
    /// through the Mono store in stubs/Services/hub3), each answer stored with sp_UpdateSesijaNalog, and the confirmation
    /// printed on the slip printer.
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
        public void TheSlipReadIsCheckedPaidStoredAndPrinted()
        {
            string config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "hub3"));
            try
            {
                using (new HUB3(5161))
                {
                    Window till = fixture.LogOn();
                    int orders = fixture.Rows("pos_SesijaNalog").Count, printed = fixture.Printer.Text.Length;
                    // INFOSTAN (the second payee): reference 16 digits, amount 7 in hundredths, 2 more.
                    till.Answer("UbpPayeeList", "Down", "'1234567890123456001234500", "OnEnter");
                    till.Press("buttonHUB3_Clicked");
                    TillFixture.Quiet(till.Unexpected());
                    TillFixture.Quiet(till.Thrown());

                    var order = fixture.Rows("pos_SesijaNalog").Skip(orders).Single();
                    var session = fixture.Rows("pos_SesijaNalogZaglavlje").Last();
                    string zid = (string)session[3];
                    Assert.Equal((string)session[0], (string)order[1]);
                    Assert.Equal(123.45m, (decimal)order[4]);
                    Assert.Equal("JKP Infostan tehnologije", (string)order[8]);
                    Assert.Equal("123456789001-23456-1", (string)order[13]);
                    Assert.Equal("289", (string)order[14]);
                    // The session authorized (1) under the host's reference mark.
                    Assert.Equal(1, (int)order[16]);
                    Assert.Equal("R" + zid.Substring(zid.Length - 9), (string)order[20]);
                    Assert.True(fixture.Until(() => fixture.Printer.Text.Substring(printed).Contains((string)order[20])));
                    string slip = fixture.Printer.Text.Substring(printed);
                    Assert.Contains("JKP Infostan tehnologije", slip);
                    // The amount with the host's fee (1 %, at least 30.00).
                    Assert.True(slip.Contains("153,45") || slip.Contains("153.45"), slip);
                    // The order keeps the fee it was sent.
                    Assert.Equal(30m, (decimal)fixture.Rows("pos_SesijaNalog").Skip(orders).Single()[17]);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            }
        }
    }
}
