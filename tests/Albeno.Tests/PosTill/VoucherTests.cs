using System;
using System.Linq;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// Vouchers in the main window: the status of a voucher changed on-line (buttonOnLineVoucherStatusChange_Clicked) and a
    /// gift card sold (buttonGiftVoucher_Clicked), through the loyalty-card service stand-in (static item 6150) and its back end's tables in the SQL stand-in
    /// (LoyaltyVaucer: ID, ..., VoucherStatus).
    /// </summary>
    [Collection("PosTill")]
    public class VoucherTests
    {
        readonly TillFixture fixture;

        public VoucherTests(TillFixture fixture)
        {
            this.fixture = fixture;
            // The service's back end finds its database (127.0.0.1\LOYALTY, the tests' App.config) through the SQL Browser answer.
            fixture.Sql.StartBrowser(1434);
        }

        string Status(string voucher)
        {
            return (string)fixture.Rows("LoyaltyVaucer").First(r => (string)r[0] == voucher)[3];
        }

        [Fact]
        public void AVoucherNotYetActivatedIsActivatedAndAnActiveOneIsRefused()
        {
            Service.Value.DoCallBack(StartService);
            Window till = fixture.LogOn();
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("Message", "Close");
            till.Answer("StatusVouchersCheckChange", "=2000000000048", "OnEnter", "=2000000000048", "OnEnter", "Close");
            till.Press("buttonOnLineVoucherStatusChange_Clicked");

            string[] seen = till.Seen();
            Assert.True(fixture.Until(() => Status("2000000000048") == "Aktivna"), string.Join("\n", seen.Concat(till.Unexpected())));
            // The second scan finds it active: the till says so (string 839) and changes nothing.
            Assert.Contains(seen, s => s.StartsWith("Message:"));
            Assert.Empty(till.Unexpected());
            Assert.Empty(till.Thrown());
        }

        [Fact]
        public void AGiftCardNotYetSoldIsPaidInCashAndSold()
        {
            // A gift card sold (buttonGiftVoucher_Clicked): its number checked through the service, paid in the payment window
            // into the cash gift deposit of log-on set 27 (payment 1), its slip printed (twice) and its status set to sold. The
            // payment window's Cash is touched (keyboard mode hides it).
            Service.Value.DoCallBack(StartService);
            Window till = fixture.LogOn(true);
            int printed = fixture.Printer.Text.Length;
            till.Answer("TextDialog", "=2000000000031", "OnEnter");
            till.Answer("Paids", "#90", "=2000", "OnEnter", "buttonOk_Clicked");
            till.Press("buttonGiftVoucher_Clicked");
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            Assert.True(fixture.Until(() => Status("2000000000031") == "Sold"));
            Assert.Contains(fixture.Rows("pos_StanjeKase"), r => (int)r[2] == 1 && (decimal)r[3] == 2000m);
            string slip = fixture.Printer.Text.Substring(printed);
            Assert.Contains("GIFT KARTICA", slip);
            Assert.Contains("GOTOVINA:             2,000.00", slip);
        }

        /// <summary>The service runs in a domain of its own, one for the tests (a second one on its port ends the process):
        /// SqlClient keeps what the SQL Browser answered for 127.0.0.1\LOYALTY per domain, and other tests' stand-ins may
        /// have answered it before.</summary>
        static readonly Lazy<AppDomain> Service = new Lazy<AppDomain>(() => AppDomain.CreateDomain("loyalty", null, AppDomain.CurrentDomain.SetupInformation));

        static LoyaltyCardService running;

        static void StartService()
        {
            if (running == null) running = new LoyaltyCardService(8093);
        }
    }
}
