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
    /// <summary>The e-receipt of a SuperCard customer's sale (the card typed in the card dialog of the validator the main
    /// window makes), on the SuperCard stand-in and a logged-on till (<see cref="Till"/>), as the sector's e-receipt
    /// settings say: a PDF in the back office's folder, made after the sale as Master.OnDraft makes it
    /// (VReceiptGeneratorFactory, on the till's fp000 printer: VReceiptGenerator) and logged in the till's database;
    /// or, for a holder who takes digital receipts, sent to the card's archive after the sale's points
    /// (Master.OnSetTransaction: SetTransaction, VirtualReceipt).</summary>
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

        [Fact]
        public void SaleOfADigitalReceiptHolderIsSentToTheCardsArchive()
        {
            int port = Ports.Free();
            using (var service = new StandIns.Services.SuperCard(port, "pos", "secret", "9000002"))
            using (var cashier = new Cashier())
            {
                // The holder of card 9000002 takes the receipts digitally; the sector sends its e-receipts to SuperCard.
                service.DigitalReceipts.Add("9000002");
                var till = SuperCardOfferTests.SuperCardTill(port);
                using (var window = new Master(till.Configuration))
                {
                    ILoyaltyCardValidator validator = SuperCardOfferTests.Validator(till, window);
                    cashier.Answer("CardDialog", form => { Cashier.Type(form, "9000002"); Cashier.Press(form, "OnEnter"); });
                    Assert.True(validator.Identify(), validator.MessageGUI);

                    till.Add(1001, 1);
                    till.Add(1002, 1);
                    Draft draft = till.Close();
                    cashier.Answer("Paids", ProfitAppTests.PayCash("204.99"));
                    var paids = ProfitAppTests.Payments(till.Host, till.Fiscal, draft, window, Albeno.Pos.ProfitApp.ProfitAppRequestType.None);
                    paids.Start(null);
                    paids.ShowDialog(window);
                    // The bill's draft made again from the receipt, with the payments (Master.buttonPaids_Clicked).
                    draft = till.Receipts.Draft();
                    draft.Payments = paids.Result;
                    till.Modifiers.ModifyDraft(Albeno.Pos.Discounts.BillClosingType.Normal, draft);

                    // After the bill (Master.OnSetTransaction, with a loyalty customer): the sale to SuperCard, then its e-receipt.
                    var configuration = new VReceiptConfiguration { StorageType = VReceiptStorageType.ForResponceFormat, TimeOutMillisec = 5000, ConnectionString = till.Host.ConnectionString };
                    Assert.True(validator.SetTransaction(draft, null, draft.Items.Total, till.Receipts.Receipt.BigTotal), validator.MessageGUI);
                    Assert.True(validator.VirtualReceipt(draft, till.Host, configuration, new VReceiptHelper(null)));
                    Assert.True(cashier.Unexpected.Count == 0, string.Join("\n", cashier.Unexpected));

                    var archived = service.Archive.Values.Single();
                    Assert.Equal("9000002", (string)archived.Item2["mpay:pan"]);
                    Assert.Equal("204,9900", (string)archived.Item2["mpay:receipt_amount"]);
                    string pdf = Path.Combine(Path.GetTempPath(), draft.GuidHeaderReceipt + ".pdf");
                    File.WriteAllBytes(pdf, archived.Item1);
                    using (Process text = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
                    {
                        string content = text.StandardOutput.ReadToEnd();
                        Assert.Contains("HLEB BELI 500G", content);
                        Assert.Contains("204,99", content);
                    }
                    File.Delete(pdf);
                }
            }
        }
    }
}
