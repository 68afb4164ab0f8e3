using System;
using System.Linq;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// Vouchers in the main window: the status of a voucher changed on-line (buttonOnLineVoucherStatusChange_Clicked),
    /// through the loyalty-card service stand-in (static item 6150) and its back end's tables in the SQL stand-in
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
            // The service runs in a domain of its own: SqlClient keeps what the SQL Browser answered for 127.0.0.1\LOYALTY
            // per domain, and other tests' stand-ins may have answered it before.
            AppDomain service = AppDomain.CreateDomain("loyalty", null, AppDomain.CurrentDomain.SetupInformation);
            service.DoCallBack(StartService);
            try
            {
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
            finally
            {
                AppDomain.Unload(service);
            }
        }

        static LoyaltyCardService running;

        static void StartService()
        {
            running = new LoyaltyCardService(8093);
        }
    }
}
