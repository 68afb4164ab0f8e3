using System.Linq;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Tests.Esir;
using Albeno.Tests.PosData;
using Albeno.Tests.PosLoyalty;
using JournalListItem = ESIR_API.Hosts.JournalListItem;
using Xunit;

namespace Albeno.Tests.PosDevices
{
    /// <summary>
    /// TmSrb, the till's Serbian e-fiscal printer: a logged-on till (the PosData SQL stand-in) fiscalizes through 025
    /// against the fiscal-service stand-in (PIN 1234), and 025 prints the slip on the ESC/POS stand-in (the Esir fixture).
    /// </summary>
    [Collection("PosData")]
    public class TmSrbTests
    {
        readonly PosDatabase database;
        readonly EsirFixture esir;

        public TmSrbTests(PosDatabase database, EsirFixture esir)
        {
            this.database = database;
            this.esir = esir;
        }

        [Fact]
        public void TwoItemCashSaleIsFiscalizedAndItsSlipPrinted()
        {
            Host host = ProfitAppTests.Till(database, 0);
            // The company's tax rates are named by the fiscal service's labels in a Serbian till's database.
            foreach (var rate in host.GetCompany.TaxRates)
                rate.Name = rate.Code == 1 ? "Ђ" : "Е";
            var printer = (IThermalPrinterSerialConfiguration)new PosConfigurationManagerFactory().Create().CreatePrinter("TMSRB");
            printer.PaperWidth = ThermalPrinterPaperWidth.Size80;
            var initializator = new FiscalInitializator(host, printer);
            IFiscal fiscal = new TmSrb(initializator, esir.Server);
            Assert.Null(fiscal.Start(new Serials.Port(0, 9600)));
            int cuts = esir.Cuts(0);

            var statistics = new ReceiptsStatistics();
            Assert.Null(fiscal.OpenFiscalReceipt(statistics, new Albeno.Pos.Devices.User(1, "KASIR", "0000"), 1));
            Assert.Null(fiscal.RegisterReceiptItem(new TradeItem(1, "HLEB", 65.50m, 65.50m, 2, "HLEB", 0m, "", "1", "kom", ""), 2m, 65.50m, 0m));
            Assert.Null(fiscal.RegisterReceiptItem(new TradeItem(2, "SOK", 189.99m, 189.99m, 1, "SOK", 0m, "", "2", "kom", ""), 1m, 189.99m, 0m));
            Assert.Null(fiscal.RegisterPayment(new Payment(1, 320.99m, PaymentType.Cash), 320.99m));
            Assert.Null(fiscal.CloseFiscalReceipt(statistics)?.Message);

            string invoiceNo = string.Format("[{0}-{1}]", host.PosNumber, host.User.Point.Receipt - 1);
            JournalListItem item;
            Assert.Equal(320.99m, esir.Journal(invoiceNo, true, out item).Single().ReceiptTotal);
            Assert.Equal(cuts + 1, esir.Cuts(cuts + 1));
            Assert.Contains(statistics.InvoiceResponse.Journal.Split('\n')[0].TrimEnd('\r'), esir.Printer.Text);
        }

        [Fact]
        public void GateCodeOfAnOddNumberOfDigitsIsPrintedAndCut()
        {
            Host host = ProfitAppTests.Till(database, 0);
            var printer = (IThermalPrinterSerialConfiguration)new PosConfigurationManagerFactory().Create().CreatePrinter("TMSRB");
            printer.PaperWidth = ThermalPrinterPaperWidth.Size80;
            IFiscal fiscal = new TmSrb(new FiscalInitializator(host, printer), esir.Server);
            Assert.Null(fiscal.Start(new Serials.Port(0, 9600)));
            int cuts = esir.Cuts(0);

            // The self-checkout gate's code (FiscalWriterScoPassCodeFactory), here of five digits.
            Assert.Null(fiscal.PrintFiscalWriter(new[] { new FiscalWriterHelper(new[] { FiscalWriterHelperCommands.BarCodeCommand }, "12345") }));
            Assert.Equal(cuts + 1, esir.Cuts(cuts + 1));
        }
    }
}
