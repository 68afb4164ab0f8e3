using Albeno.Tests.Support;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Albeno.Fiscal;
using Albeno.Fiscal.Common.FiscalServiceCG;
using StandIns.Services;
using Xunit;
using ZenmeZa;

namespace Albeno.Tests.FiscalMne
{
    [CollectionDefinition("FiscalMne", DisableParallelization = true)]
    public class FiscalMneCollection { }

    // The helper reads its codes from SQL Server and writes its retry and success rows there (or, when
    // that fails, an error file into the working directory): the tests run alone, in a directory of their own.
    [Collection("FiscalMne")]
    public class AlbenoFiscalHelperTests : IDisposable
    {
        readonly string oldDirectory = Environment.CurrentDirectory;
        readonly string live = Path.Combine(Path.GetTempPath(), "fiscalmne-" + Guid.NewGuid().ToString("N") + ".json");
        readonly StandIns.SqlServer.SqlServer sql;

        public AlbenoFiscalHelperTests()
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            sql = new StandIns.SqlServer.SqlServer(0, Path.Combine(bin, "SqlServerData.json"), Path.Combine(bin, "SqlServerProcedures.map"), live);
            string dir = Path.Combine(Path.GetTempPath(), "FiscalMne" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            string dir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete(dir, true);
            SqlConnection.ClearAllPools();
            sql.Stop();
            File.Delete(live);
        }

        // As the till's OnLineFiscalize does; the codes (TIN, software and maintainer, seller, certificate) come from the database.
        void Initialize(int port)
        {
            Assert.Null(AlbenoFiscalHelper.Initialize("Data Source=127.0.0.1," + sql.Port + ";Initial Catalog=hubie_pos;User ID=sa;Password=pos", 1, 1,
                "http://127.0.0.1:" + port + "/IISService.svc", "bu123bu123", "op123op123", "tc123tc123", 1, DateTime.Today, 1,
                AlbenoFiscalHelper.OperationOrigin.Other, new Dictionary<int, string> { { 1, "BANKNOTE" }, { 2, "CARD" } }));
        }

        static InvoiceItemType Item(string code, string name, double quantity, decimal unitPrice, decimal rate)
        {
            decimal total = unitPrice * (decimal)quantity, net = Math.Round(total / (1 + rate / 100), 4);
            return new InvoiceItemType { C = code, N = name, U = "kom", Q = quantity, UPB = Math.Round(unitPrice / (1 + rate / 100), 4), UPA = unitPrice, PB = net, VR = rate, VRSpecified = true, VA = total - net, VASpecified = true, PA = total };
        }

        [Fact]
        public void RegisterCashDepositThenTwoItemSale()
        {
            using (var service = new FiscalServiceMne(Ports.Free()))
            {
                Initialize(service.Port);
                var deposit = AlbenoFiscalHelper.RegisterCashDeposit(Guid.NewGuid(), DateTime.Now, 100m, DateTime.Now, CashDepositOperationSType.DEP, SubseqDelivTypeSType.Item4);
                Assert.True(deposit.IsOK, deposit.ErrorMessage);
                Assert.Matches("^[0-9a-f-]{36}$", deposit.FCDC);

                var items = new[] { Item("8600000000017", "Hleb", 2, 1.10m, 21m), Item("8600000000024", "Sok", 1, 2.40m, 21m) };
                var taxes = new[] { new SameTaxType { NumOfItems = 2, PriceBefVAT = items[0].PB + items[1].PB, VATRate = 21m, VATRateSpecified = true, VATAmt = items[0].VA + items[1].VA, VATAmtSpecified = true } };
                var pay = new[] { new PayMethodType { Type = PaymentMethodTypeSType.BANKNOTE, Amt = 4.60m } };
                var invoice = AlbenoFiscalHelper.RegisterInvoice(Guid.NewGuid(), DateTime.Now, InvoiceSType.Item0, DateTime.Now, 17, null, null, taxes[0].PriceBefVAT, null, taxes[0].VATAmt, 4.60m,
                    items, pay, taxes, true, null, false, null, null, null, null, null, null, null, null, null, null, false, InvoiceTSType.INVOICE);

                Assert.True(invoice.IsOK, invoice.ErrorMessage);
                Assert.Matches("^[0-9A-F]{32}$", invoice.IKOF);
                Assert.Contains("iic=" + invoice.IKOF + "&tin=02000001", invoice.Url);
                Assert.Contains("&ord=17&bu=bu123bu123&cr=tc123tc123&sw=sw123sw123&prc=4.60", invoice.Url);
                Assert.NotNull(invoice.QR);
                Assert.Contains(invoice.IKOF, File.ReadAllText(live));
            }
        }

        // Two callers register invoices for different units at the same time: each invoice keeps its own unit and TCR.
        [Fact]
        public void HubieInvoicesOfTwoUnitsAtOnceKeepTheirOwnCodes()
        {
            using (var service = new FiscalServiceMne(Ports.Free()))
            {
                Initialize(service.Port);
                string[] units = { "bu111bu111", "bu222bu222" }, tcrs = { "tc111tc111", "tc222tc222" };
                foreach (string tcr in tcrs)
                    Assert.True(AlbenoFiscalHelper.RegisterCashDepositHubie(Guid.NewGuid(), DateTime.Now, 100m, DateTime.Now, CashDepositOperationSType.DEP, SubseqDelivTypeSType.Item4, tcr).IsOK);

                var items = new[] { Item("8600000000017", "Hleb", 2, 1.10m, 21m) };
                var taxes = new[] { new SameTaxType { NumOfItems = 1, PriceBefVAT = items[0].PB, VATRate = 21m, VATRateSpecified = true, VATAmt = items[0].VA, VATAmtSpecified = true } };
                var pay = new[] { new PayMethodType { Type = PaymentMethodTypeSType.BANKNOTE, Amt = 2.20m } };
                var invoices = new OperationResultRegisterInvoice[2];
                var start = new Barrier(2);
                var threads = new Thread[2];
                for (int i = 0; i < 2; i++)
                {
                    int unit = i;
                    threads[i] = new Thread(() =>
                    {
                        start.SignalAndWait();
                        invoices[unit] = AlbenoFiscalHelper.RegisterInvoiceHubie(units[unit], "op123op123", tcrs[unit], unit + 1, DateTime.Today, Guid.NewGuid(), DateTime.Now, InvoiceSType.Item0, DateTime.Now, 21 + unit, null, null, taxes[0].PriceBefVAT, null, taxes[0].VATAmt, 2.20m,
                            items, pay, taxes, true, null, false, null, null, null, null, null, null, null, null, null, null, false, null, null, null, InvoiceTSType.INVOICE, null, null, null);
                    });
                    threads[i].Start();
                }
                foreach (var thread in threads)
                    thread.Join();

                for (int i = 0; i < 2; i++)
                {
                    Assert.True(invoices[i].IsOK, invoices[i].ErrorMessage);
                    Assert.Contains("&ord=" + (21 + i) + "&bu=" + units[i] + "&cr=" + tcrs[i] + "&", invoices[i].Url);
                }
            }
        }

        // The till's helper (027 FiscalizationHelperMne) splits the receipt's total among its payments as OnLineFiscalize
        // asks it: cash paid before the card still gets only what the card leaves open.
        [Fact]
        public void CashPaidBeforeTheCardTakesOnlyWhatTheCardLeavesOpen()
        {
            Initialize(Ports.Free());
            var helper = new Albeno.Pos.Devices.FiscalizationHelperMne(new[] { new Albeno.Pos.Devices.ThermalPrinter.TaxRate(1, "A", 21m) }, null, null);
            helper.AddItems(new[] { new Albeno.Pos.Devices.ThermalPrinter.FiscalReceiptItem("Hleb", 100m, 1, 1m, 100m, 0m, "kom", "8600000000017", 0m) });
            helper.AddPayments(new[]
            {
                new Albeno.Pos.Devices.ThermalPrinter.FiscalReceiptPayment(new Albeno.Pos.Payment(1, 50m, Albeno.Pos.Devices.PaymentType.Cash), 50m),
                new Albeno.Pos.Devices.ThermalPrinter.FiscalReceiptPayment(new Albeno.Pos.Payment(2, 60m, Albeno.Pos.Devices.PaymentType.Card), 60m)
            }, new Albeno.Pos.ReceiptsStatistics());

            var pay = (List<PayMethodType>)typeof(Albeno.Pos.Devices.FiscalizationHelperMne).GetField("payments", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(helper);
            Assert.Equal(40m, pay.Single(p => p.Type == PaymentMethodTypeSType.BANKNOTE).Amt);
            Assert.Equal(60m, pay.Single(p => p.Type == PaymentMethodTypeSType.CARD).Amt);
        }

        [Fact]
        public void ServiceThatDoesNotAnswerGivesAnErrorResult()
        {
            Initialize(Ports.Free());
            var deposit = AlbenoFiscalHelper.RegisterCashDeposit(Guid.NewGuid(), DateTime.Now, 100m, DateTime.Now, CashDepositOperationSType.DEP, null);
            Assert.False(deposit.IsOK);
            Assert.Equal("-1", deposit.ErrorCode);
            Assert.Equal(HttpStatusCode.InternalServerError, deposit.httpStatusCode);
        }
    }
}
