using System.Text.RegularExpressions;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// The till on its other fiscal devices, each on its setup variant beside the exe with the device's stand-in started
    /// here: F-Link (Albeno.Pos.FLink.setup, stubs/Devices/bin/flink on the F-Link folder beside the program) and NCR7199
    /// with Montenegro's e-fiscalization (Albeno.Pos.Ncr7199.setup, FiscalServiceMne on 7110, its slips on the fixture's
    /// ESC/POS printer on COM1).
    /// </summary>
    [Collection("PosTill")]
    public class FiscalDeviceTests
    {
        readonly TillFixture fixture;

        public FiscalDeviceTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void OnFLinkASaleIsPrintedInEachItemsTariffAndTheXReportShowsThem()
        {
            string journal = Albeno.Tests.PosDevices.FpFLINKbhrsTests.WithFLink(() =>
            {
                Window till = fixture.LogOn(setup: "FLink");
                till.Type("1001\n1002\n");
                fixture.PayCash(till, "204.99");
                TillFixture.PrintReport(fixture.LogOff(setup: "FLink"), "OnX");
                till.Close();
            });
            Assert.Contains("65.00 T1\n", journal);
            Assert.Contains("139.99 T2\n", journal);
            Assert.Contains("UKUPNO 204.99\nGOTOVINA 204.99\n", journal);
            Assert.Contains("X IZVJESTAJ\nT1 17.00% 65.00 PDV 9.44\nT2 0.00% 139.99 PDV 0.00\nUKUPNO 204.99\n", journal);
        }

        [Fact]
        public void OnNcr7199ASaleIsSignedPrintedWithItsCodesAndReadBackAsTheLastReceipt()
        {
            using (new FiscalServiceMne(7110))
            {
                // The till starts a new session (the open one, the demo till's, ends with its cash). At log-on the drawer's cash
                // goes out (the amount asked) and, the drawer then empty, the day's opening deposit in (confirmed), each
                // registered at the service, which signs nothing before that day's deposit.
                MainWindowJobsTests.EndSession(fixture.LogOn());
                Window till = fixture.Till(setup: "Ncr7199");
                till.Answer("TextDialog", "=100", "OnEnter");
                till.Answer("Permit", "buttonOk_Clicked");
                till = fixture.LogOn(setup: "Ncr7199");
                int printed = fixture.Printer.Text.Length;
                till.Type("1001\n1002\n");
                var header = fixture.PayCash(till, "204.99");
                string slip = fixture.Printer.Text.Substring(printed);
                Match ikof = Regex.Match(slip, "IKOF: ([0-9A-F]{32})"), jikr = Regex.Match(slip, "JIKR: ([0-9a-f-]{36})");
                Assert.True(ikof.Success && jikr.Success, slip);
                Assert.Contains("Op.Code:[op123op123]", slip);
                Assert.Contains("ENU:[tc123tc123]", slip);
                Assert.Matches(@"TOTAL:\s+204,99", slip);
                Assert.Equal(ikof.Groups[1].Value, (string)header[10]);
                Assert.Equal(jikr.Groups[1].Value, (string)header[11]);

                // The copy (Other's Duplicate) is that receipt read back: its lines, total and signature.
                printed = fixture.Printer.Text.Length;
                MainWindowJobsTests.Additional(till, 291);
                TillFixture.Quiet(till.Unexpected());
                TillFixture.Quiet(till.Thrown());
                Assert.True(fixture.Until(() => fixture.Printer.Text.Length > printed + 100));
                string copy = fixture.Printer.Text.Substring(printed);
                Assert.Contains("Mleko 1l", copy);
                Assert.Matches(@"TOTAL:\s+204,99", copy);
                Assert.Contains(ikof.Value, copy);
                Assert.Contains(jikr.Value, copy);
                till.Close();
            }
        }
    }
}
