using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Albeno.Tests.Support;
using VR_API.CLASS_OBJECT;
using VR_API.DATA;
using VR_API.ENUM;
using VR_API.PDF;
using VR_API.STRINGS;
using Xunit;

namespace Albeno.Tests.VReceipt
{
    /// <summary>
    /// A two-item receipt, shaped as the till's GenerateReceiptStringCollection fills it, drawn by
    /// PDF_V3 and handed on by the storage type, as VReceiptGenerator does.
    /// </summary>
    public class VReceiptPdfTests : IDisposable
    {
        private static readonly NumberFormatInfo Digits = new NumberFormatInfo { NumberDecimalSeparator = ",", NumberGroupSeparator = "." };
        private readonly string folder = Path.Combine(Path.GetTempPath(), "vreceipt-" + Guid.NewGuid().ToString("N"));
        private readonly StandIns.SqlServer.SqlServer sql;
        private readonly string connectionString;

        public VReceiptPdfTests()
        {
            Directory.CreateDirectory(folder);
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            sql = new StandIns.SqlServer.SqlServer(0, Path.Combine(dir, "SqlServerData.json"), Path.Combine(dir, "SqlServerProcedures.map"), Path.Combine(folder, "sql.json"));
            connectionString = "Data Source=127.0.0.1," + sql.Port + ";Initial Catalog=hubie_pos;User ID=sa;Password=password";
        }

        public void Dispose()
        {
            SqlConnection.ClearAllPools();
            sql.Stop();
            Directory.Delete(folder, true);
        }

        private static PDFVReceipt TwoItemReceipt()
        {
            IVReceiptStrings strings = new VReceiptStringsRS();
            IVReceiptCaption caption = strings.GetCaptions();
            return new PDFVReceipt
            {
                Header = new PDFVReceiptHeader
                {
                    HeadCaption = "ALBENO DOO",
                    HeadSubCaptions = new[] { "Bulevar 1", "Beograd" },
                    HeaderSectionText = new List<string> { "PRODAVNICA 1", "Ulica 2", "Beograd", caption.PIB + ": 100000001", caption.IBFM + ": AB123456" }
                },
                ReceiptInfo = new PDFVReceiptInfo { ReceiptNo = "[1-15]", ReceiptDateTime = new DateTime(2026, 12, 14, 10, 15, 0), Cashier = caption.KASIR + ": Pera" },
                ReceiptItems = new List<PDFVReceiptItem>
                {
                    new PDFVReceiptItem { Name = "Mleko 1l", Quantity = 2m, Price = 120m, TarrifFlag = strings.GetTariff(2) },
                    new PDFVReceiptItem { Name = "Hleb", Quantity = 1.5m, Price = 80m, TarrifFlag = strings.GetTariff(2) }
                },
                VATS = new List<PDFVReceiptVAT>
                {
                    new PDFVReceiptVAT { Name = caption.P_VAT_PREFIX + "Г: ", Amount = 32.73m, DisplayNear = caption.P_VAT_PREFIX + "Г: ", DisplayFar = "32,73" },
                    new PDFVReceiptVAT { Name = caption.ET_VAT_PREFIX + ": ", Amount = 360m, DisplayNear = caption.ET_VAT_PREFIX + ": ", DisplayFar = "360,00" }
                },
                Total = new PDFVReceiptPayment { Name = caption.FOOTER_ZA_UPLATU + ":", Amount = "360,00", PdfVReceiptPaymentFlag = PDFVReceiptPaymentFlag.Total },
                Payments = new List<PDFVReceiptPayment>
                {
                    new PDFVReceiptPayment { Name = caption.FOOTER_GOTOVINA + ":", NameLanguage = "Cash", Amount = "400,00", PdfVReceiptPaymentFlag = PDFVReceiptPaymentFlag.None },
                    new PDFVReceiptPayment { Name = caption.FOOTER_UPLACENO + ":", Amount = "400,00", PdfVReceiptPaymentFlag = PDFVReceiptPaymentFlag.Total },
                    new PDFVReceiptPayment { Name = caption.FOOTER_POVRACAJ + ":", Amount = "40,00", PdfVReceiptPaymentFlag = PDFVReceiptPaymentFlag.PaymentLineAfterItems }
                },
                Footer = new List<string> { caption.KASIR + ": Pera", caption.FOOTER_DATUM_RACUNA + ": 14.12.2026 10:15:00", caption.FOOTER_OBAVESTENJE },
                AdditionalInfo = new PDFVReceiptAdditionalInfo
                {
                    GUIDReceipt = Guid.NewGuid(), LoyaltyCardNumber = "9990001", SectorId = "1", SectorName = "Prodavnica 1", LoyaltyPoint = "0", ReceiptTotal = 360m
                }
            };
        }

        private VReceiptError Generate(PDFVReceipt receipt, VReceiptStorageType storageType, string url)
        {
            IVReceiptConfiguration configuration = new VReceiptConfiguration
            {
                StorageType = storageType, PathHDD = folder, ConnectionString = connectionString, PrimaryURL = url, TimeOutMillisec = 5000
            };
            return new PDF_V3(receipt, Digits, configuration).GenerateTestPdf();
        }

        private static string Poppler(string tool, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(tool, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        [Fact]
        public void TwoItemReceiptIsSavedAsAPdfFileThatRendersAndIsLogged()
        {
            PDFVReceipt receipt = TwoItemReceipt();

            VReceiptError result = Generate(receipt, VReceiptStorageType.SaveAsFile, null);

            Assert.True(result.Ok_Web, result.Message);
            Assert.Equal(VReceiptSqlErrorType.SqlOk, result.Ok_Sql);
            string file = Path.Combine(folder, "PdfR_" + receipt.AdditionalInfo.GUIDReceipt + "_1-15.PDF");
            Poppler("pdftoppm", "-png -r 72 -singlefile \"" + file + "\" \"" + Path.Combine(folder, "page") + "\"");
            Assert.True(File.Exists(Path.Combine(folder, "page.png")));
            Assert.Contains("HLEB", Poppler("pdftotext", "\"" + file + "\" -"));
            Assert.False(new Sql(connectionString).GetVReceiptJSON(receipt.AdditionalInfo.GUIDReceipt).Posalji);
        }

        [Fact]
        public void ReceiptSentToTheServiceIsAccepted()
        {
            int port = Ports.Free();
            using (var service = new StandIns.Services.EReceipt(port, null))
            {
                PDFVReceipt receipt = TwoItemReceipt();

                VReceiptError result = Generate(receipt, VReceiptStorageType.LocalWebRequest, "http://127.0.0.1:" + port + "/PS2Sync/RecieveReceipt");

                Assert.True(result.Ok_Web, result.Message);
                Assert.Equal(VReceiptResponseTransactionFlag.Accepted, result.VReceiptResponseTransaction);
                Assert.Equal(VReceiptSqlErrorType.SqlOk, result.Ok_Sql);
                Assert.True(service.Documents.ContainsKey(receipt.AdditionalInfo.GUIDReceipt.ToString()));
                Assert.False(new Sql(connectionString).GetVReceiptJSON(receipt.AdditionalInfo.GUIDReceipt).Posalji);
            }
        }

        [Fact]
        public void SendThatFailsIsQueuedInSqlForRetry()
        {
            PDFVReceipt receipt = TwoItemReceipt();

            VReceiptError result = Generate(receipt, VReceiptStorageType.LocalWebRequest, "http://127.0.0.1:" + Ports.Free() + "/");

            Assert.False(result.Ok_Web);
            Assert.Equal(VReceiptResponseTransactionFlag.NoResponse, result.VReceiptResponseTransaction);
            Assert.Equal(VReceiptSqlErrorType.SqlOk, result.Ok_Sql);
            VReceiptJson retry = new Sql(connectionString).GetVReceiptJSON(receipt.AdditionalInfo.GUIDReceipt);
            Assert.True(retry.Posalji);
            Assert.Equal(VReceiptResponseTransactionFlag.NoResponse, retry.GetVReceiptResponseTransactionFlag);
            Assert.Equal("%PDF-", Encoding.ASCII.GetString(Converter.GetMetaDataPDF(retry.GetMetaData), 0, 5));
        }

        [Fact]
        public void JournalCopyHoldsTheJournalAndTheCardSlip()
        {
            var journal = new PDF_JOURNAL_RS_v3();
            var slip = new StringCollection { "SLIP KARTICA", "IZNOS 360,00" };

            journal.PDF_JOURNAL_RS_v3_Init(TwoItemReceipt(), new VReceiptConfiguration(), "==== FISKALNI RACUN ====\r\nHleb  120,00 Г\r\n==== KRAJ ====", null, new List<StringCollection> { slip });
            MemoryStreamError pdf = journal.GeneratePdf2Base64();

            Assert.Equal(string.Empty, pdf.MessageError);
            string file = Path.Combine(folder, "journal.pdf");
            File.WriteAllBytes(file, Convert.FromBase64String(pdf.Data));
            string text = Poppler("pdftotext", "-layout \"" + file + "\" -");
            Assert.Contains("FISKALNI RACUN", text);
            Assert.Contains("IZNOS 360,00", text);
        }
    }
}
