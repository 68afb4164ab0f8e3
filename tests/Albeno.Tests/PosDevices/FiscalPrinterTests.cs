using System.IO;
using System.Threading.Tasks;
using Albeno.Pos;
using Albeno.Pos.Devices;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.PosDevices
{
    /// <summary>
    /// The till's fiscal printer drivers (027 IFiscal) on the framed-protocol stand-in, linked as COM5 in the working directory.
    /// </summary>
    public class FiscalPrinterTests
    {
        [Fact]
        public void Fp600PrintsATwoItemCashReceiptAndAnXReportWithItsTotals()
        {
            using (var printer = new FiscalPrinter(Path.Combine(Directory.GetCurrentDirectory(), "COM5"), "DT000001"))
            {
                IFiscal fiscal = new Fp600(new PrinterErrorFlagNull());
                Assert.Null(fiscal.Start(new Serials.Port(5, 9600)));
                try
                {
                    var bread = new TradeItem(1, "HLEB", 100m, 100m, 1, "HLEB", 0m, "", "1", "kom", "");
                    var milk = new TradeItem(2, "MLEKO", 50m, 50m, 2, "MLEKO", 0m, "", "2", "kom", "");
                    Assert.Null(fiscal.SetTradeItem(bread, true));
                    Assert.Null(fiscal.SetTradeItem(milk, true));

                    var statistics = new ReceiptsStatistics();
                    Assert.Null(fiscal.OpenFiscalReceipt(statistics, new Albeno.Pos.Devices.User(1, "KASIR", "0000"), 1));
                    Assert.Null(fiscal.RegisterReceiptItem(bread, 2m, bread.Price, 0m));
                    Assert.Null(fiscal.RegisterReceiptItem(milk, 1m, milk.Price, 0m));
                    // Unpaid, the printer refuses to close the receipt.
                    Assert.NotNull(fiscal.CloseFiscalReceipt(statistics));
                    Assert.Null(fiscal.RegisterPayment(new Payment(1, 300m, PaymentType.Cash), 300m));
                    Assert.Null(fiscal.CloseFiscalReceipt(statistics));
                    Assert.Equal(1, statistics.Receipt);

                    Assert.Null(fiscal.PrintXReport(false));
                    Assert.Equal(new[] { "Receipt 1 250.00", "X report" }, printer.Printed);
                    Assert.Equal("200.00,50.00,0.00,0.00,0.00", printer.ReportTotals);
                }
                finally
                {
                    fiscal.Stop();
                }
            }
        }

        [Fact]
        public void FpFX1300mkPrintsATwoItemCashReceiptAndAnXReportWithItsTotals()
        {
            using (var printer = new FiscalPrinter(Path.Combine(Directory.GetCurrentDirectory(), "COM7"), "MK000001") { Groups = "ABCDE" })
            {
                IFiscal fiscal = new FpFX1300mk();
                Assert.Null(fiscal.Start(new Serials.Port(7, 9600)));
                try
                {
                    var statistics = new ReceiptsStatistics();
                    Assert.Null(fiscal.OpenFiscalReceipt(statistics, new Albeno.Pos.Devices.User(1, "KASIR", "0000"), 1));
                    Assert.Null(fiscal.RegisterReceiptItem(new TradeItem(1, "HLEB", 100m, 100m, 1, "HLEB", 0m, "", "1", "kom", ""), 100m, 0m));
                    Assert.Null(fiscal.RegisterReceiptItem(new TradeItem(2, "MLEKO", 25m, 25m, 2, "MLEKO", 0m, "", "2", "kom", ""), 2m, 25m, 0m));
                    Assert.Null(fiscal.RegisterPayment(new Payment(1, 150m, PaymentType.Cash), 150m));
                    Assert.Null(fiscal.CloseFiscalReceipt(statistics));
                    Assert.Equal(1, statistics.Receipt);

                    Assert.Null(fiscal.PrintXReport(false));
                    Assert.Equal(new[] { "Receipt 1 150.00", "X report" }, printer.Printed);
                    Assert.Equal("100.00,50.00,0.00,0.00,0.00", printer.ReportTotals);
                }
                finally
                {
                    fiscal.Stop();
                }
            }
        }

        /// <summary>
        /// The Reports screen's forced close (OnForceCloseReceipt) of an unpaid receipt on the FX1300mk: the printer refuses the
        /// close, and the void close tried next tells so too instead of success with the receipt still open.
        /// </summary>
        [Fact]
        public void FpFX1300mkForcedCloseOfAnUnpaidReceiptTellsTheRefusal()
        {
            using (var printer = new FiscalPrinter(Path.Combine(Directory.GetCurrentDirectory(), "COM12"), "MK000003"))
            {
                IFiscal fiscal = new FpFX1300mk();
                Assert.Null(fiscal.Start(new Serials.Port(12, 9600)));
                try
                {
                    Assert.Null(fiscal.OpenFiscalReceipt(new ReceiptsStatistics(), new Albeno.Pos.Devices.User(1, "KASIR", "0000"), 1));
                    Assert.Null(fiscal.RegisterReceiptItem(new TradeItem(1, "HLEB", 100m, 100m, 1, "HLEB", 0m, "", "1", "kom", ""), 100m, 0m));
                    Assert.NotNull(fiscal.CloseFiscalReceipt(new ReceiptsStatistics(false)));
                    Assert.NotNull(fiscal.CloseFiscalReceipt(new ReceiptsStatistics(true)));
                }
                finally
                {
                    fiscal.Stop();
                }
            }
        }

        /// <summary>A partial X report on the Macedonian Fp700mk is an X report: the day is not closed by a Z.</summary>
        [Fact]
        public void Fp700mkPrintsAPartialXReportWithoutClosingTheDay()
        {
            using (var printer = new FiscalPrinter(Path.Combine(Directory.GetCurrentDirectory(), "COM10"), "MK000002", "MK"))
            {
                IFiscal fiscal = new Fp700mk();
                Assert.Null(fiscal.Start(new Serials.Port(10, 9600)));
                try
                {
                    Assert.Null(fiscal.PrintXReport(true));
                    Assert.Equal(new[] { "X report" }, printer.Printed);
                }
                finally
                {
                    fiscal.Stop();
                }
            }
        }

        /// <summary>A printer that never answers: the command ends with an error instead of sending again for ever.</summary>
        [Fact]
        public void Fp550mkV2AnswersAnErrorWhenThePrinterDoesNotReply()
        {
            using (new SocatPty(Path.Combine(Directory.GetCurrentDirectory(), "COM8")))
            {
                var fiscal = new Fp550mk_V2();
                Assert.Null(fiscal.Start(new Serials.Port(8, 9600)));
                try
                {
                    var status = Task.Run(() => fiscal.Status());
                    Assert.True(status.Wait(30000));
                    Assert.NotNull(status.Result);
                }
                finally
                {
                    fiscal.Stop();
                }
            }
        }
    }
}
