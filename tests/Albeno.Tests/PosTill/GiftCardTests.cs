using System;
using System.Linq;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// Gift cards in the main window: a gift card sold (buttonGiftVoucher_Clicked: its number checked through the
    /// loyalty-card service stand-in, paid in the payment window into the gift deposit of log-on set 27, its slip
    /// printed and its status set to sold).
    /// </summary>
    [Collection("PosTill")]
    public class GiftCardTests
    {
        readonly TillFixture fixture;

        public GiftCardTests(TillFixture fixture)
        {
            this.fixture = fixture;
            fixture.Sql.StartBrowser(1434);
        }

        [Fact]
        public void AGiftCardNotYetSoldIsPaidInCashAndSold()
        {
            AppDomain service = AppDomain.CreateDomain("loyalty", null, AppDomain.CurrentDomain.SetupInformation);
            service.DoCallBack(StartService);
            try
            {
                Window till = fixture.LogOn();
                int printed = fixture.Printer.Text.Length;
                till.Answer("TextDialog", "=2000000000031", "OnEnter");
                till.Answer("Paids", "#90", "=2000", "OnEnter", "buttonOk_Clicked");
                till.Press("buttonGiftVoucher_Clicked");
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                // Paid into the cash gift deposit (payment 1 of set 27), the card's slip printed (twice) and the card sold.
                Assert.True(fixture.Until(() => fixture.Rows("LoyaltyVaucer").Any(r => (string)r[0] == "2000000000031" && (string)r[3] == "Sold")));
                Assert.Contains(fixture.Rows("pos_StanjeKase"), r => (int)r[2] == 1 && (decimal)r[3] == 2000m);
                string slip = fixture.Printer.Text.Substring(printed);
                Assert.Contains("GIFT KARTICA", slip);
                Assert.Contains("GOTOVINA:             2,000.00", slip);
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
