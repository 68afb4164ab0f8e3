using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Albeno.Fiscal.Srb;
using Albeno.Tests.Support;
using ESIR_API;
using ESIR_API.Fiscals;
using ESIR_API.Hosts;
using StandIns.Devices;
using StandIns.Services;
using Xunit;
using EsirConfiguration = ESIR_API.Configuration;

namespace Albeno.Tests.Esir
{
    /// <summary>
    /// The stand-ins for one till (SQL server, fiscal service with PIN 1234, ESC/POS printer on
    /// COM57 in the working directory) and ESIR_API initialised through them as the till does it:
    /// the first PIN entered is wrong, the second right.
    /// </summary>
    public sealed class EsirFixture : IDisposable
    {
        readonly string live = Path.Combine(Path.GetTempPath(), "esir-sql-" + Guid.NewGuid().ToString("N") + ".json");
        public readonly StandIns.SqlServer.SqlServer Sql;
        public readonly FiscalServiceSrb Service;
        public readonly EscPosPrinter Printer;
        public readonly string SqlHost;
        public readonly IServer Server;
        public readonly Errors WrongPin, RightPin;
        public int PinPrompts;

        public EsirFixture()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            Sql = new StandIns.SqlServer.SqlServer(0, Path.Combine(dir, "SqlServerData.json"), Path.Combine(dir, "SqlServerProcedures.map"), live);
            Service = new FiscalServiceSrb(Ports.Free());
            Printer = new EscPosPrinter(Path.Combine(Directory.GetCurrentDirectory(), "COM57"));
            Printer.Start();
            SqlHost = "127.0.0.1," + Sql.Port;
            Server = new Host(SqlHost);

            var validator = new EsirConfigurationValidator(SqlHost, "http://127.0.0.1:" + Service.Port + "/", 1, AlbenoFiscalHelperSrb.PaperSizeEnum.Size42,
                new PrinterConfigurator(57, 9600, PrinterProtocolType.Generic, QrCodeGenerateType.PrintData), false, Server);
            IEsirInitialize initialize = new EsirInternalInitialize(validator);
            EsirConfiguration.OnPinRequiredEvent += args => args.Buffer = ++PinPrompts == 1 ? "0000" : "1234";
            WrongPin = EsirConfiguration.Initialize(validator.Parameters, AlbenoFiscalHelperSrb.SDCType.SYVEREL, initialize);
            RightPin = EsirConfiguration.Initialize(validator.Parameters, AlbenoFiscalHelperSrb.SDCType.SYVEREL, initialize);
        }

        public void Dispose()
        {
            Printer.Dispose();
            Service.Dispose();
            System.Data.SqlClient.SqlConnection.ClearAllPools();
            Sql.Stop();
            File.Delete(live);
        }

        /// <summary>Fiscalizes bread 2 x 65.50 (Е) and juice 189.99 (Ђ), paid in cash, as TmSrb does.</summary>
        public ErrorInvoiceResponse Fiscalize(string invoiceNo, InvoiceFiscalizationRequest.TransactionTypeEnum transaction, string referenceNo, DateTime? referenceDt)
        {
            var register = new InvoiceRegister(Server, new InvoiceRegisterControlNull());
            register.ResetInvoice();
            register.RegisterReceiptItem(new TradeItemNameMeasureUnitParse("Hleb", ""), 2, 65.50m, 0, "Е", new GtinParseNull());
            register.RegisterReceiptItem(new TradeItemNameMeasureUnitParse("Sok", ""), 1, 189.99m, 0, "Ђ", new GtinParseNull());
            register.RegisterPayment(EsirConfiguration.GetPuPaymentMethod(1).PaymentType, 320.99m);
            return EsirConfiguration.Fiscalize(new InvoiceFiscalizationRequestAll(null, null, null, invoiceNo, InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal,
                transaction, referenceNo, referenceDt, Guid.NewGuid(), "Marko"), register);
        }

        public IList<JournalListHeader> Journal(string number, bool internalInvoiceNo, out JournalListItem item)
        {
            IList<JournalListHeader> list = new List<JournalListHeader>();
            item = new JournalListItem();
            Assert.Null(Server.SelectJournalList(number, ref item, ref list, internalInvoiceNo));
            return list;
        }

        /// <summary>
        /// How many times the printer has been sent the paper cut (GS V 0): at least count, waiting
        /// up to 5 s for it, and once nothing more has come for 0.3 s.
        /// </summary>
        public int Cuts(int count)
        {
            int cuts = -1, last;
            for (int i = 0; i < 100; i++)
            {
                last = cuts;
                cuts = Printer.Text.Split(new[] { "\u001dV0" }, StringSplitOptions.None).Length - 1;
                if (cuts >= count && cuts == last) break;
                Thread.Sleep(cuts >= count ? 300 : 50);
            }
            return cuts;
        }
    }

    [Collection("PosData")]
    public class EsirTests
    {
        readonly EsirFixture fx;

        public EsirTests(EsirFixture fixture)
        {
            fx = fixture;
        }

        [Fact]
        public void InitializeAsksForThePinAgainAfterAWrongOne()
        {
            Assert.NotNull(fx.WrongPin);
            Assert.Null(fx.RightPin?.Message);
            Assert.Equal(2, fx.PinPrompts);
            Assert.Equal(LpfrAuthenticationState.AuthenticationSuccess, EsirConfiguration.AuthenticationState);
        }

        [Fact]
        public void CashSaleIsSignedJournaledAndPrintedWithItsQrCode()
        {
            int cuts = fx.Cuts(0);
            ErrorInvoiceResponse sale = fx.Fiscalize("[1-17]", InvoiceFiscalizationRequest.TransactionTypeEnum.Sale, null, null);

            Assert.Null(sale.Error);
            JournalListItem item;
            JournalListHeader row = fx.Journal("[1-17]", true, out item).Single();
            Assert.Equal(sale.InvoiceResponse.ReferenceInvoiceNumber, row.JournalNumber);
            Assert.Equal(320.99m, row.ReceiptTotal);
            Assert.Equal(sale.InvoiceResponse.Journal, item.Journal);
            Assert.Equal(cuts + 1, fx.Cuts(cuts + 1));
            // GS ( k: the QR code symbol stored and printed after the journal text.
            Assert.Contains("\u001d(k", fx.Printer.Text);
            Assert.Contains(sale.InvoiceResponse.Journal.Split('\n')[0].TrimEnd('\r'), fx.Printer.Text);
        }

        [Fact]
        public void RefundIsFollowedByItsSignedCopy()
        {
            int cuts = fx.Cuts(0);
            ErrorInvoiceResponse sale = fx.Fiscalize("[1-20]", InvoiceFiscalizationRequest.TransactionTypeEnum.Sale, null, null);
            ErrorInvoiceResponse refund = fx.Fiscalize("[1-21]", InvoiceFiscalizationRequest.TransactionTypeEnum.Refund,
                sale.InvoiceResponse.ReferenceInvoiceNumber, sale.InvoiceResponse.ReferenceDateTime);

            Assert.Null(refund.Error);
            JournalListItem item;
            IList<JournalListHeader> rows = fx.Journal("[1-21]", true, out item);
            Assert.Equal(2, rows.Count);
            // The refund's own response is the one handed back, not its copy's.
            Assert.Equal(refund.InvoiceResponse.ReferenceInvoiceNumber, rows[0].JournalNumber);
            Assert.Equal(cuts + 3, fx.Cuts(cuts + 3));
        }

        [Fact]
        public void LpfrInfoTaxesAndAttentionAfterInitialize()
        {
            Assert.Equal("STAND1N1", EsirConfiguration.GetLPFRInfo.Uid);
            Assert.Contains(EsirConfiguration.GetAllTaxes.SelectMany(t => t.TaxGroups).SelectMany(g => g.Taxes), t => t.FiscalLabel == "Ђ" && t.Rate == 20m);
            Assert.Contains("STAND1N1", EsirConfiguration.AttributesDictionary.Values);
            Assert.Null(EsirConfiguration.AttentionService(ErrorType.FDE));
        }

        [Fact]
        public void LogSynchronizationResendsALoggedJournal()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JournalLogs");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, Guid.NewGuid() + ".txt");
            File.WriteAllText(file, "@JournalRaw = \nЈОШ ЈЕДАН РАЧУН\r\n,@Payload = {\"items\":[{\"name\":\"Sok\",\"quantity\":1,\"unitPrice\":12.5,\"totalAmount\":12.5,\"labels\":[\"Ђ\"]}],\"payment\":[{\"amount\":20,\"paymentType\":1}]}\n,@Ikof = "
                + Guid.NewGuid() + "\n,@verificationQRCode=R0lG\n,@InvoiceNo=[1-30]\n,@InvoiceExtension=NS");

            Assert.Null(new EsirLogSynchronization(fx.Server).SynchronizeAll());

            Assert.False(File.Exists(file));
            JournalListItem item;
            Assert.Equal(12.5m, fx.Journal("[1-30]", true, out item).Single().ReceiptTotal);
            Assert.Equal("ЈОШ ЈЕДАН РАЧУН\r\n", item.Journal);
        }

        [Fact]
        public void FileWatcherFiscalizesADroppedInvoiceAndMovesItToDone()
        {
            string path = Path.Combine(Path.GetTempPath(), "esir-watch-" + Guid.NewGuid().ToString("N")) + "/";
            var watcher = new FileWatcher(path, fx.SqlHost, new WatcherFileConfiguration());
            File.WriteAllText(path + "Fiscal/sale.tmp", "{\"invoiceType\":0,\"transactionType\":0,\"invoiceNumber\":\"[1-40]\",\"cashier\":\"Marko\","
                + "\"items\":[{\"name\":\"Hleb\",\"quantity\":1,\"unitPrice\":65.5,\"totalAmount\":65.5,\"labels\":[\"Е\"]}],"
                + "\"payment\":[{\"amount\":65.5,\"paymentType\":1}]}");
            File.Move(path + "Fiscal/sale.tmp", path + "Fiscal/sale.json");

            string result = path + "Done/sale_Result.json";
            for (int i = 0; i < 200 && !File.Exists(result); i++) Thread.Sleep(50);
            Assert.True(File.Exists(result));
            GC.KeepAlive(watcher);
            Assert.False(File.Exists(path + "Fiscal/sale.json"));
            JournalListItem item;
            Assert.Equal(65.5m, fx.Journal("[1-40]", true, out item).Single().ReceiptTotal);
            Directory.Delete(path, true);
        }

        [Fact]
        public void FileWatcherFiscalizesAnInvoiceDroppedWhileTheFirstIsBeingFiscalized()
        {
            string path = Path.Combine(Path.GetTempPath(), "esir-watch-" + Guid.NewGuid().ToString("N")) + "/";
            var watcher = new FileWatcher(path, fx.SqlHost, new WatcherFileConfiguration());
            Action<string> drop = number =>
            {
                File.WriteAllText(path + "Fiscal/sale" + number + ".tmp", "{\"invoiceType\":0,\"transactionType\":0,\"invoiceNumber\":\"[1-" + number + "]\",\"cashier\":\"Marko\","
                    + "\"items\":[{\"name\":\"Hleb\",\"quantity\":1,\"unitPrice\":65.5,\"totalAmount\":65.5,\"labels\":[\"Е\"]}],"
                    + "\"payment\":[{\"amount\":65.5,\"paymentType\":1}]}");
                File.Move(path + "Fiscal/sale" + number + ".tmp", path + "Fiscal/sale" + number + ".json");
            };
            // The second invoice comes while the watcher still tells of the first.
            int told = 0;
            watcher.OnFileWatcherNotificatorEvent += args => { if (++told == 1) drop("42"); };
            drop("41");

            string result = path + "Done/sale42_Result.json";
            for (int i = 0; i < 200 && !File.Exists(result); i++) Thread.Sleep(50);
            GC.KeepAlive(watcher);
            Assert.True(File.Exists(result));
            JournalListItem item;
            Assert.Equal(65.5m, fx.Journal("[1-42]", true, out item).Single().ReceiptTotal);
            Directory.Delete(path, true);
        }
    }
}
