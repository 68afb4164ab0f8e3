using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Albeno.Pos;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.PosData;
using Albeno.Tests.Support;
using Newtonsoft.Json.Linq;
using VR_API.ENUM;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>The e-receipt of a SuperCard customer's sale, made after the sale as Master.OnDraft makes it
    /// (VReceiptGeneratorFactory, on the till's fp000 printer: VReceiptGenerator) and stored as the sector's e-receipt
    /// settings say: a PDF file in the back office's folder, logged in the till's database for the back office.</summary>
    [Collection("PosData")]
    public class EReceiptTests
    {
        private readonly PosDatabase database;

        public EReceiptTests(PosDatabase database)
        {
            this.database = database;
        }

        [Fact]
        public void SaleOfACardHolderIsMadeIntoAPdfInTheBackOfficeFolder()
        {
            int port = Ports.Free();
            string folder = Path.Combine(Path.GetTempPath(), "vreceipt-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var service = new StandIns.Services.SuperCard(port, "pos", "secret", "9000001"))
            using (var cashier = new Cashier())
            {
                var till = SuperCardOfferTests.SuperCardTill(port);
                using (var window = new Master(till.Configuration))
                {
                    // The customer's SuperCard, typed by the cashier in the card dialog.
                    ILoyaltyCardValidator validator = SuperCardOfferTests.Validator(till, window);
                    cashier.Answer("CardDialog", form => { Cashier.Type(form, "9000001"); Cashier.Press(form, "OnEnter"); });
                    Assert.True(validator.Identify(), validator.MessageGUI);

                    till.Add(1001, 1);
                    till.Add(1002, 1);
                    Draft draft = till.Close();

                    var configuration = new VReceiptConfiguration { StorageType = VReceiptStorageType.SaveAsFile, PathHDD = folder, ConnectionString = till.Host.ConnectionString, TimeOutMillisec = 5000 };
                    new VReceiptGeneratorFactory().Generator(validator, configuration, till.Fiscal, null).Generate(draft, till.Host);
                    Assert.True(cashier.Unexpected.Count == 0, string.Join("\n", cashier.Unexpected));

                    string pdf = Directory.GetFiles(folder).Single();
                    Assert.StartsWith("PdfR_" + draft.GuidHeaderReceipt, Path.GetFileName(pdf));
                    using (Process text = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
                    {
                        string content = text.StandardOutput.ReadToEnd();
                        Assert.Contains("HLEB BELI 500G", content);
                        Assert.Contains("MLEKO 1L", content);
                        Assert.Contains("204,99", content);
                    }
                    // Logged in the till's database as saved (sp_SetLayaltyTransactionForRetry: sent, flag -1, the file's path).
                    var logged = ((JArray)JObject.Parse(database.Tables())["VReceiptLayaltyTransactionForRetry"]["rows"]).Last();
                    Assert.Equal(new object[] { draft.GuidHeaderReceipt.ToString(), true, -1 }, new object[] { (string)logged[0], (bool)logged[2], (int)logged[3] });
                    Assert.EndsWith(Path.GetFileName(pdf), ((string)logged[4]).Replace('\\', '/'));
                }
            }
            Directory.Delete(folder, true);
        }
    }
}
