using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Controls;
using Albeno.Pos.UI.Forms;
using Albeno.Tests.PosTill;
using Newtonsoft.Json.Linq;
using VR_API.ENUM;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>The e-receipt of a SuperCard customer's sale (the card typed in the card dialog of the validator Master's log-on
    /// makes), in the till's main window of a SuperCard sector (<see cref="SuperCardOfferTests.SuperCardTill"/>), on the SuperCard
    /// stand-in, as the sector's e-receipt settings say: a PDF in the back office's folder, made after the sale as Master.OnDraft
    /// makes it (VReceiptGeneratorFactory, on the till's fiscal device) and logged in the till's database; or, for a holder who
    /// takes digital receipts, sent to the card's archive after the sale's points (Master.OnSetTransaction: SetTransaction,
    /// VirtualReceipt).</summary>
    [Collection("PosTill")]
    public class EReceiptTests
    {
        readonly TillFixture fixture;

        public EReceiptTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        static string PdfText(string pdf)
        {
            using (Process text = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
                return text.StandardOutput.ReadToEnd();
        }

        /// <summary>The customer's SuperCard typed by the cashier in the card dialog, then bread and milk on the receipt.</summary>
        static ILoyaltyCardValidator CardHoldersSale(Window till, string card, ILoyaltyCardValidator validator)
        {
            till.Answer("CardDialog", "=" + card, "OnEnter");
            Assert.True(validator.Identify(), validator.MessageGUI);
            till.Type("1001\n1002\n");
            return validator;
        }

        [Fact]
        public void SaleOfACardHolderIsMadeIntoAPdfInTheBackOfficeFolder()
        {
            var made = (string[])SuperCardOfferTests.SuperCardTill(fixture, (till, port) =>
            {
                string folder = Path.Combine(Path.GetTempPath(), "vreceipt-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                using (var service = new StandIns.Services.SuperCard(port, "till", "secret", "9000001"))
                {
                    ILoyaltyCardValidator validator = CardHoldersSale(till, "9000001", SuperCardOfferTests.Validator(till));
                    Draft draft = till.CloseBill();

                    var configuration = new VReceiptConfiguration { StorageType = VReceiptStorageType.SaveAsFile, PathHDD = folder, ConnectionString = till.Host.ConnectionString, TimeOutMillisec = 5000 };
                    new VReceiptGeneratorFactory().Generator(validator, configuration, Fiscals.Get("fp000", null, null, null), null).Generate(draft, till.Host);
                    TillFixture.Quiet(till.Unexpected());

                    string pdf = Directory.GetFiles(folder).Single();
                    Assert.StartsWith("PdfR_" + draft.GuidHeaderReceipt, Path.GetFileName(pdf));
                    string content = PdfText(pdf);
                    Assert.Contains("HLEB BELI 500G", content);
                    Assert.Contains("MLEKO 1L", content);
                    Assert.Contains(204.99m.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), content);
                    Directory.Delete(folder, true);
                    return new[] { draft.GuidHeaderReceipt.ToString(), Path.GetFileName(pdf) };
                }
            });
            // Logged in the till's database as saved (sp_SetLayaltyTransactionForRetry: sent, flag -1, the file's path).
            var logged = fixture.Rows("VReceiptLayaltyTransactionForRetry").Last();
            Assert.Equal(new object[] { made[0], true, -1 }, new object[] { (string)logged[0], (bool)logged[2], (int)logged[3] });
            Assert.EndsWith(made[1], ((string)logged[4]).Replace('\\', '/'));
        }

        [Fact]
        public void SaleOfADigitalReceiptHolderIsSentToTheCardsArchive()
        {
            SuperCardOfferTests.SuperCardTill(fixture, (till, port) =>
            {
                using (var service = new StandIns.Services.SuperCard(port, "till", "secret", "9000002"))
                {
                    // The holder of card 9000002 takes the receipts digitally; the seed's sector sends its e-receipts to SuperCard
                    // (org unit data 6892: 4). Loyalty, its first choice and the card dialog sign the card in; the bill paid in cash.
                    service.DigitalReceipts.Add("9000002");
                    till.Type("1001\n1002\n");
                    till.Answer("LoyaltyButtonChoice", "OnEnter");
                    till.Answer("CardDialog", "=9000002", "OnEnter");
                    till.Press("buttonLoyalty_Clicked");
                    till.Press("buttonCash_Clicked");
                    till.Type("204.99\n\n");
                    TillFixture.Quiet(till.Unexpected());
                    TillFixture.Quiet(till.Thrown());
                    Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));

                    var archived = service.Archive.Values.Single();
                    Assert.Equal("9000002", (string)archived.Item2["mpay:pan"]);
                    Assert.Equal("204,9900", (string)archived.Item2["mpay:receipt_amount"]);
                    string pdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
                    File.WriteAllBytes(pdf, archived.Item1);
                    string content = PdfText(pdf);
                    // The signed receipt's journal (TMSRB), as the PDF of the e-receipt.
                    Assert.Contains("Hleb beli 500g (Ђ)", content);
                    Assert.Contains("Укупан износ:\n204,99", content);
                    File.Delete(pdf);
                    return null;
                }
            }, touch: true);
        }
    }
}
