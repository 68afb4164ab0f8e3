using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Tests.PosTill;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>Documents of the till's main window (<see cref="TillFixture"/>) handed to the print service (the Windows service
    /// on the setup's winservice address) where the sector prints documents through it (static item 4059 "1": direct print):
    /// the partner's cash invoice as Master.3 hands it over (PrintViaService with the PrintViaServiceConfiguration Master's
    /// log-on made), a document's header as Master.9 does (PrinterServer.TaskV3Header); and the partner's cash invoice as
    /// Master.3 prints it on a fiscal printer (VReceiptGeneratorNonFiscal, the partner's header from the back office, the
    /// fixture's central stand-in).</summary>
    [Collection("PosTill")]
    public class PrintServiceTests
    {
        readonly TillFixture fixture;

        public PrintServiceTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void DocumentAndReceiptHeaderAreHandedToThePrintService()
        {
            fixture.Run((till, port) =>
            {
                // The setup's winservice section: the print service's address; the configuration as Master's log-on makes it.
                var setup = till.Configuration;
                setup.Winservice = new PosConfigurationManagerFactory().Create().CreateWinService();
                setup.Winservice.Iphost = "127.0.0.1";
                setup.Winservice.Port = port;
                IPrintViaServiceConfiguration configuration = new PrintViaServiceConfiguration(setup, till.Host);
                Assert.True(configuration.Ok());
                Assert.Equal(PrintViaServiceType.DirectPrint, configuration.GetPrintViaServiceType);
                // The partner's cash invoice: the bill's key, the organisational unit, the partner, the till.
                long[] invoice = { 5000000001L, till.Host.GetFkOrgUnit(setup.Server.CompanyCode, setup.PosNumber), 1, till.Host.PosNumber };
                using (var service = new PrintService(setup.Winservice.Port))
                {
                    Assert.True(new PrintViaService().TaskPrinter(invoice, configuration));
                    Assert.True(PrinterServer.TaskV3Header(setup.Winservice.Iphost, 5000000002L, till.Host.User.Ptr, setup.Winservice.Port));
                    SpinWait.SpinUntil(() => service.Jobs.Count == 2, 2000);
                    Assert.Equal(new[] { "Printer [5000000001," + invoice[1] + ",1,1] user " + till.Host.User.Ptr, "V3Header [5000000002] user " + till.Host.User.Ptr }, service.Jobs.Select(j => j.ToString()));
                }
                // No service: the job is reported as not printed (the till shows its message 583).
                Assert.False(new PrintViaService().TaskPrinter(invoice, configuration));
                return null;
            }, (StaticItemType.EnableDocumentPrintingViaWindowsService, StaticItemDataType.String, "1"));
        }

        [Fact]
        public void PartnersCashInvoiceIsPrintedOnTheFiscalPrinter()
        {
            fixture.Run((till, port) =>
            {
                // A fiscal printer (Fp600) on the framed-protocol stand-in, linked as COM11 in the working directory.
                using (var printer = new StandIns.Devices.FiscalPrinter(Path.Combine(Directory.GetCurrentDirectory(), "COM11"), "DT000011"))
                {
                    IFiscal fiscal = new Fp600(new PrinterErrorFlagNull());
                    Assert.Null(fiscal.Start(new Serials.Port(11, 9600)));
                    try
                    {
                        till.Type("1001\n");
                        Draft draft = till.CloseBill();
                        // Master.3, a partner's cash invoice printed on the fiscal printer: partner 1's header from the back office.
                        new VReceiptGeneratorNonFiscal(fiscal, new PartnersCashAccount(till.Host, 1, "DEMO PARTNER DOO", "100000001")).Generate(draft, till.Host);
                        Assert.Contains("* GOTOVINSKI RA", printer.Printed[1]);
                        Assert.Equal(new[] { "DEMO PARTNER DOO", "pib:100000001", "mbr:20000001" }, printer.Printed.Skip(3).Take(3));
                        Assert.Contains("Kupac: __________________", printer.Printed);
                        // Amounts in the company's language, as Master's start sets the formats.
                        string bread = 65m.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull);
                        // One loaf (the quantity with the formats' decimals), its price and its amount.
                        Assert.Contains(printer.Printed, line => Regex.IsMatch(line, @"^1[.,]?0*x " + Regex.Escape(bread) + " +" + Regex.Escape(bread) + " "));
                        Assert.Contains("za fakturisanje:         " + bread, printer.Printed);
                        Assert.Equal("Potpis: _________________", printer.Printed.Last());
                    }
                    finally
                    {
                        fiscal.Stop();
                    }
                }
                return null;
            });
        }
    }
}
