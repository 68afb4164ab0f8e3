using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Devices;
using Xunit;

namespace Albeno.Tests.PosDevices
{
    /// <summary>
    /// FpFLINKbhrs, the till's driver of the Bosnian printer behind F-Link, on the F-Link stand-in
    /// (stubs/Devices/flink.c, a process named flink answering the request files in the till's F-Link folder).
    /// </summary>
    public class FpFLINKbhrsTests
    {
        /// <summary>The steps run with the F-Link stand-in on the driver's folder (F-Link beside the program, Application.StartupPath),
        /// made afresh: what it printed (its Journal.txt).</summary>
        internal static string WithFLink(Action steps)
        {
            string folder = Path.Combine(Application.StartupPath, "F-Link");
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
            var flink = Process.Start(new ProcessStartInfo(Path.Combine(root, "stubs", "Devices", "bin", "flink"), "\"" + folder + "\"")
            { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                flink.StandardOutput.ReadLine();
                steps();
                return File.ReadAllText(Path.Combine(folder, "Journal.txt"));
            }
            finally
            {
                flink.Kill();
                flink.WaitForExit();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FpFLINKbhrsPrintsATwoItemCashReceiptAndAnXReportWithItsTotals()
        {
            string journal = WithFLink(() =>
            {
                // Master.Start, for a fiscal printer of the setup.
                IFiscal fiscal = Fiscals.Get("fpflinkbhrs", new PrinterErrorFlagNull(), new FiscalInitializator(), null);
                Assert.IsType<FpFLINKbhrs>(fiscal);
                Assert.Null(fiscal.Start(new Serials.Port(1, 9600)));

                // A receipt with an item in a tariff the printer has not programmed is refused whole.
                var statistics = new ReceiptsStatistics();
                Assert.Null(fiscal.OpenFiscalReceipt(statistics, fiscal.User, 1));
                Assert.Null(fiscal.RegisterReceiptItem(new TradeItem(103, "Duvan", 7m, 7m, 3, "Duvan", 0m, "", "103", "kom", ""), 1m, 7m, 0m));
                Assert.Null(fiscal.RegisterPayment(new Payment(1, 7m, PaymentType.Cash), 7m));
                Assert.Equal(348, fiscal.CloseFiscalReceipt(statistics).Ptr);

                // Master.CloseBill: headers, the receipt opened, the items, the cash payment, the close.
                Assert.Null(fiscal.Header(fiscal.LinePtr, "[1-1]"));
                Assert.Null(fiscal.Header(fiscal.LineUser, string.Empty));
                Assert.Null(fiscal.Header(fiscal.Line1, string.Empty));
                Assert.Null(fiscal.SetOperatorName("Petar Petrovic"));
                statistics = new ReceiptsStatistics();
                Assert.Null(fiscal.OpenFiscalReceipt(statistics, fiscal.User, 1));
                Assert.Null(fiscal.RegisterReceiptItem(new TradeItem(101, "Hleb", 1.10m, 1.10m, 1, "Hleb", 0m, "", "101", "kom", ""), 2m, 1.10m, 0m));
                Assert.Null(fiscal.RegisterReceiptItem(new TradeItem(102, "Sok", 2.40m, 2.40m, 1, "Sok", 0m, "", "102", "kom", ""), 1m, 2.40m, 0m));
                Assert.Null(fiscal.RegisterPayment(new Payment(1, 5m, PaymentType.Cash), 5m));
                Assert.Null(fiscal.CloseFiscalReceipt(statistics));

                Assert.Null(fiscal.PrintXReport(false));
                fiscal.Stop();
            });
            Assert.Contains("UKUPNO 4.60\nGOTOVINA 5.00\nKUSUR 0.40\n", journal);
            Assert.Contains("X IZVJESTAJ\nT1 17.00% 4.60 PDV 0.67\nT2 0.00% 0.00 PDV 0.00\nUKUPNO 4.60\nRACUNA 1 ", journal);
            Assert.DoesNotContain("Duvan", journal);
        }
    }
}
