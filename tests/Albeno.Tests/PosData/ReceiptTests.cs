using System;
using System.Linq;
using Albeno.Pos;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.ThermalPrinter;
using Xunit;

namespace Albeno.Tests.PosData
{
    [Collection("PosData")]
    public class ReceiptTests
    {
        private readonly PosDatabase database;

        public ReceiptTests(PosDatabase database)
        {
            this.database = database;
        }

        private static DraftItem Item(int ptr, string name, decimal count, decimal price, byte tariff)
        {
            var fiscal = new TradeItem(ptr, name, price, price, tariff, name, 0, string.Empty, ptr.ToString(), "kom", string.Empty);
            return new DraftItem(ptr, fiscal, count, price, 0, ptr, tariff, 0, DateTime.Now, 0, DateTime.MinValue);
        }

        [Fact]
        public void TwoItemReceiptIsSavedAndReadBackByTheXReport()
        {
            var host = database.NewHost();
            Assert.Null(host.Logon("1111", 0));

            var draft = new Draft();
            draft.Items.Add(Item(101, "Hleb", 2, 60m, 1));
            draft.Items.Add(Item(102, "Mleko", 1, 110m, 2));
            draft.Items.Total = 230m;
            draft.Payments.Add(new Payment(1, 230m, PaymentType.Cash));

            Assert.Null(host.Draft(draft, false, false, null));

            var report = new Report("X", DateTime.Now, "PDV", "UKUPNO", new byte[0], new byte[0]);
            Assert.Null(host.GetXReport(report));
            var byRate = report.Items.ToDictionary(i => i.Name);
            Assert.Equal(120m, byRate["Ђ"].TotalAmount);
            Assert.Equal(20m, Math.Round(byRate["Ђ"].TaxAmount, 2));
            Assert.Equal(110m, byRate["Е"].TotalAmount);
            Assert.Equal(10m, Math.Round(byRate["Е"].TaxAmount, 2));
            Assert.Equal(230m, report.PaymentItems.Total);
        }
    }
}
