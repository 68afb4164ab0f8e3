using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Albeno.Pos.Hosts;
using Albeno.Tests.PosTill;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.PosLoyalty
{
    /// <summary>The e-receipt of a SuperCard customer's sale from the till's main window of a SuperCard sector
    /// (<see cref="SuperCardOfferTests.SuperCardTill"/>, touch mode: the card signed in through Loyalty and the card dialog, the
    /// bill paid in cash), on the SuperCard stand-in, as the sector's storage type (6892) says: a PDF of the signed receipt's
    /// journal in the back office's folder, made after the sale (Master.OnDraft: VReceiptGeneratorFactory, TMSRB) and logged in
    /// the till's database; or, as the seed's sector does, for a holder who takes digital receipts, sent to the card's archive
    /// after the sale's points (Master.OnSetTransaction: SetTransaction, VirtualReceipt).</summary>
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

        /// <summary>The sector's e-receipt storage type (the back office's org unit data 6892, on the central stand-in; the seed's is 4).</summary>
        void Storage(string type) => fixture.ChangeData(true, tables =>
            TillFixture.Table(tables, "OrgJedinicaPodatak")["rows"].First(r => (int)r[2] == 6892)[3] = type);

        /// <summary>Bread and milk, the customer's SuperCard signed in (Loyalty, its first choice, the card dialog), paid in cash.</summary>
        static void CardHoldersSale(Window till, string card)
        {
            till.Type("1001\n1002\n");
            till.Answer("LoyaltyButtonChoice", "OnEnter");
            till.Answer("CardDialog", "=" + card, "OnEnter");
            till.Press("buttonLoyalty_Clicked");
            till.Press("buttonCash_Clicked");
            till.Type("204.99\n\n");
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
        }

        [Fact]
        public void SaleOfACardHolderIsMadeIntoAPdfInTheBackOfficeFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "vreceipt-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The sector keeps its e-receipts as PDF files (6892: 3) in the folder of static item VirtualReceiptHDDpath.
            Storage("3");
            try
            {
                SuperCardOfferTests.SuperCardTill(fixture, (till, port) =>
                {
                    using (new StandIns.Services.SuperCard(port, "till", "secret", "9000001"))
                        CardHoldersSale(till, "9000001");
                    return null;
                }, true, (StaticItemType.VirtualReceiptHDDpath, StaticItemDataType.String, folder));
                // The signed receipt's journal (TMSRB) as the PDF, logged in the till's database as saved
                // (sp_SetLayaltyTransactionForRetry: sent, flag -1, the file's path).
                string pdf = Directory.GetFiles(folder).Single();
                Assert.StartsWith("PdfR_", Path.GetFileName(pdf));
                string content = PdfText(pdf);
                Assert.Contains("Hleb beli 500g (Ђ)", content);
                Assert.Contains("Укупан износ:\n204,99", content);
                var logged = fixture.Rows("VReceiptLayaltyTransactionForRetry").Last();
                Assert.Equal(new object[] { true, -1 }, new object[] { (bool)logged[2], (int)logged[3] });
                Assert.EndsWith(Path.GetFileName(pdf), ((string)logged[4]).Replace('\\', '/'));
            }
            finally
            {
                Storage("4");
                Directory.Delete(folder, true);
            }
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
                    CardHoldersSale(till, "9000002");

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
