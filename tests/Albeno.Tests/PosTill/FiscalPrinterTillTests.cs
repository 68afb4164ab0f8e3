using System.IO;
using System.Linq;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// The till on a fiscal printer of the framed protocol (the setup variants Albeno.Pos.fp600.setup and
    /// Albeno.Pos.fx1300mk.setup, the FiscalPrinter stand-in on COM3 with the serial of the system setting fp.serial): a sale
    /// of 1001 and 1002 paid in cash is printed as a fiscal receipt, each line in its own tax group, and the X report shows
    /// the groups' totals.
    /// </summary>
    [Collection("PosTill")]
    public class FiscalPrinterTillTests
    {
        readonly TillFixture fixture;

        public FiscalPrinterTillTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Theory]
        [InlineData("fp600", "SR")]
        [InlineData("fx1300mk", "MK")]
        public void ACashSaleIsPrintedInItsGroupsAndTheXReportShowsThem(string setup, string country)
        {
            using (var printer = new FiscalPrinter(Path.Combine(Directory.GetCurrentDirectory(), "COM3"), "DT000001", country))
            {
                Window till = fixture.LogOn(setup: setup);
                till.Type("1001\n1002\n");
                // The Macedonian till rounds the total to 205.00.
                fixture.PayCash(till, "205");
                Assert.Equal("Receipt 1 204.99", printer.Printed.Last());

                TillFixture.PrintReport(fixture.LogOff(setup: setup), "OnX");
                Assert.True(fixture.Until(() => printer.Printed.Last() == "X report"), string.Join("\n", printer.Printed));
                Assert.Equal("65.00,139.99,0.00,0.00,0.00", printer.ReportTotals);
            }
        }

        /// <summary>After the session's end the Z report logs the day's total of each tax group it read from the printer.</summary>
        [Theory]
        [InlineData("fp600", "SR")]
        [InlineData("fx1300mk", "MK")]
        public void TheZReportLogsTheDaysTotalOfEachTaxGroup(string setup, string country)
        {
            using (var printer = new FiscalPrinter(Path.Combine(Directory.GetCurrentDirectory(), "COM3"), "DT000001", country))
            {
                Window till = fixture.LogOn(setup: setup);
                till.Type("1001\n1002\n");
                fixture.PayCash(till, "205");
                MainWindowJobsTests.EndSession(till);
                // No replication agent runs here: the Z's transfer of the day's end is reported as failed.
                till.Answer("Message", "Close");
                TillFixture.PrintReport(till, "OnZ");
                Assert.True(fixture.Until(() => printer.Printed.Last().StartsWith("Z report")), string.Join("\n", printer.Printed));
                string header = (string)fixture.Rows("pos_IzvestajFiskalLog").Last()[0];
                Assert.Equal(new[] { 65.00m, 139.99m }, fixture.Rows("pos_IzvestajFiskalLogStavke").Where(r => (string)r[0] == header).Select(r => (decimal)r[4]));
            }
        }
    }
}
