using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.PosData;
using Albeno.Tests.Support;
using StandIns.Devices;
using StandIns.Services;
using Xunit;

namespace Albeno.Tests.PosDevices
{
    /// <summary>
    /// NCR7199, the till's Montenegro thermal printer: created as Master.Start creates it for a thermal printer
    /// (PosPrinterType.Thermal), fiscalizing through 020 ZenmeZa against the Montenegro fiscal-service stand-in, and
    /// printing raw ESC/POS through RawPrinterUtility to the ESC/POS stand-in's pty.
    /// </summary>
    [Collection("PosData")]
    public class Ncr7199Tests
    {
        readonly PosDatabase database;

        public Ncr7199Tests(PosDatabase database)
        {
            this.database = database;
        }

        static DraftItem Item(int ptr, string name, decimal count, decimal price, byte tariff)
        {
            var fiscal = new TradeItem(ptr, name, price, price, tariff, name, 0, string.Empty, ptr.ToString(), "kom", "860000000000" + ptr);
            return new DraftItem(ptr, fiscal, count, price, 0, ptr, tariff, 0, DateTime.Now, 0, DateTime.MinValue);
        }

        [Fact]
        public void TwoItemCashSaleIsFiscalizedAndPrintedRaw()
        {
            using (var service = new FiscalServiceMne(Ports.Free()))
            using (var printer = new EscPosPrinter("NCR7199.prn"))
            {
                printer.Start();
                // Master.Start: the company's data, then the thermal printer of the setup.
                Host host = database.NewHost();
                var company = new CompanyData();
                Assert.Null(host.GetCompanyData(1, company));
                IPosConfiguration configuration = new PosConfigurationManagerFactory().Create().Create();
                configuration.PosNumber = 1;
                var printerConfiguration = (IThermalPrinterConfiguration)new PosConfigurationManagerFactory().Create().CreatePrinter("NCR7199");
                printerConfiguration.Name = "NCR7199";
                printerConfiguration.Path = Path.GetFullPath("NCR7199.prn");
                printerConfiguration.FiskalizationService = "http://127.0.0.1:" + service.Port + "/IISService.svc";
                configuration.Printer = printerConfiguration;
                Assert.Equal(PosPrinterType.Thermal, new PosPrinterTypeFactory().GetPosPrinterType(configuration.Printer));
                var fiscalizeConfiguration = OnLineFiscalizeConfigurationFactory.Create(configuration.Printer, host);
                IOnLineFiscalize fiscalOnLine = new OnLineFiscalizeFactory(company.TaxRates).Create(configuration.Printer, host, fiscalizeConfiguration);
                IFiscal fiscal = new ThermalPrinterFactory().Create(configuration, host, fiscalOnLine);
                RoundDecimalsConfiguration.Initialization(RoundDecimals.OnLineFiscalization);
                try
                {
                    Assert.IsType<NCR7199>(fiscal);
                    Assert.Null(fiscal.Start(null));

                    // The clerk logs on; the till's log-on starts the fiscalization (LoyaltyCardValidatorFactory) and takes the day's
                    // deposit (OnLineDepositIn), without which the service refuses the day's invoices.
                    Assert.Null(host.Logon("1111", 0));
                    new LoyaltyCardValidatorFactory(null, host, configuration.Printer, fiscal.OnLineFiscalization, null).Create(host.User.Point.Sector.LoyaltyCard);
                    Assert.Null(fiscal.Deposit(new Albeno.Pos.Devices.Deposit(OnLineDepositType.InitialDepositTrue), 100m));

                    // Master.CloseBill: headers, the receipt opened, the items, the bill's key, the cash payment, the close.
                    var draft = new Draft();
                    draft.Items.Add(Item(101, "Hleb", 2, 1.10m, 1));
                    draft.Items.Add(Item(102, "Sok", 1, 2.40m, 1));
                    draft.Items.Total = 4.60m;
                    draft.Payments.Add(new Payment(1, 5m, PaymentType.Cash));
                    Assert.Null(fiscal.Header(fiscal.LinePtr, string.Format("[{0}-{1}]", host.PosNumber, host.User.Point.Receipt)));
                    Assert.Null(fiscal.Header(fiscal.LineUser, string.Empty));
                    Assert.Null(fiscal.Header(fiscal.Line1, string.Empty));
                    Assert.Null(fiscal.SetOperatorName(host.User.Name));
                    var statistics = new ReceiptsStatistics();
                    Assert.Null(fiscal.OpenFiscalReceipt(statistics, fiscal.User, host.PosNumber));
                    foreach (DraftItem item in draft.Items)
                        Assert.Null(fiscal.RegisterReceiptItem(item.Fiscal, item.Count, item.Price, item.Off));
                    // host.Draft saves the bill here and gives the draft its key; the key is given without the save, so that the
                    // day of the collection's database stays empty for the X report's test.
                    draft.GuidHeaderReceipt = Guid.NewGuid();
                    foreach (Payment payment in draft.Payments)
                        Assert.Null(fiscal.RegisterPayment(payment, payment.Total));
                    statistics.SetFiscalizationArgs(new ReceiptsStatisticsFiscalizationArgs(draft, string.Empty, null));
                    int printed = printer.Received.Length;
                    Assert.Null(fiscal.CloseFiscalReceipt(statistics)?.Message);

                    string slip = Slip(printer, printed);
                    Match ikof = Regex.Match(slip, "IKOF: ([0-9A-F]{32})");
                    Assert.True(ikof.Success, slip);
                    Assert.Matches("JIKR: [0-9a-f-]{36}", slip);
                    // The QR code (GS ( k) holds the service's verification URL with the receipt's total.
                    Assert.Contains("verify?iic=" + ikof.Groups[1].Value, slip);
                    Assert.Contains("&prc=4.60", slip);
                    Assert.Matches(@"TOTAL:\s+4,60", slip);
                    Assert.Matches(@"Kusur:\s+0,40", slip);
                    Assert.Contains("\x1d(k", slip);
                    // The success row ZenmeZa keeps in the till's database.
                    Assert.Contains(ikof.Groups[1].Value, database.Tables());
                }
                finally
                {
                    // The rounding is the process's: the till sets it once for good, a test gives it back.
                    RoundDecimalsConfiguration.Initialization(RoundDecimals.Default);
                }
            }
        }

        // Waits for what the printer was sent after the first `from` bytes to end with a paper cut.
        static string Slip(EscPosPrinter printer, int from)
        {
            string text = "";
            for (int i = 0; i < 50; i++)
            {
                byte[] received = printer.Received;
                text = Encoding.GetEncoding(1252).GetString(received, from, received.Length - from);
                if (text.Contains("\x1dV")) break;
                Thread.Sleep(100);
            }
            return text;
        }
    }
}
