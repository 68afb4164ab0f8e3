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

        /// <summary>The X report's total on the SuperCard till (0 before the day's first sale, which the report refuses).</summary>
        decimal X()
        {
            Window till = fixture.LogOff(setup: "SuperCard");
            return fixture.Rows("pos_DnevniRacunStavka").Any(l => l[22].Type == JTokenType.Null) ? fixture.Report(till, "OnX") : 0m;
        }

        /// <summary>The fiscal service signed the last bill (204.99) once as a sale and then its copy for the e-receipt, no second
        /// sale (its answers in the till's journal after the first journaled ones), and the X report counts the bill once.</summary>
        void SignedOnceWithACopy(int journaled, decimal x)
        {
            var bill = fixture.Rows("pos_DnevniRacunZaglavlje").Last();
            var signed = fixture.Rows("esir_Zurnal").Skip(journaled).ToList();
            Assert.Equal(new[] { "NS", "CS" }, signed.Select(j => (string)j[11]));
            Assert.Equal((string)bill[1], (string)signed[0][2]);
            Assert.Contains("\"referentDocumentNumber\":\"" + signed[0][3] + "\"", (string)signed[1][7]);
            Assert.Equal(x + 204.99m, X());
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
                decimal x = X();
                int journaled = fixture.Rows("esir_Zurnal").Count;
                SuperCardOfferTests.SuperCardTill(fixture, (till, port) =>
                {
                    using (new StandIns.Services.SuperCard(port, "till", "secret", "9000001"))
                        CardHoldersSale(till, "9000001");
                    return null;
                }, true, (StaticItemType.VirtualReceiptHDDpath, StaticItemDataType.String, folder));
                // The journal of the receipt's copy, signed for it (TMSRB), as the PDF, logged in the till's database as saved
                // (sp_SetLayaltyTransactionForRetry: sent, flag -1, the file's path).
                string pdf = Directory.GetFiles(folder).Single();
                Assert.StartsWith("PdfR_", Path.GetFileName(pdf));
                string content = PdfText(pdf);
                Assert.Contains("Hleb beli 500g (Ђ)", content);
                Assert.Contains("Укупан износ:\n204,99", content);
                Assert.Contains("ОВО НИЈЕ ФИСКАЛНИ РАЧУН", content);
                var logged = fixture.Rows("VReceiptLayaltyTransactionForRetry").Last();
                Assert.Equal(new object[] { true, -1 }, new object[] { (bool)logged[2], (int)logged[3] });
                Assert.EndsWith(Path.GetFileName(pdf), ((string)logged[4]).Replace('\\', '/'));
                SignedOnceWithACopy(journaled, x);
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
            decimal x = X();
            int journaled = fixture.Rows("esir_Zurnal").Count;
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
                    // The journal of the receipt's copy, signed for it (TMSRB), as the PDF of the e-receipt.
                    Assert.Contains("Hleb beli 500g (Ђ)", content);
                    Assert.Contains("Укупан износ:\n204,99", content);
                    Assert.Contains("ОВО НИЈЕ ФИСКАЛНИ РАЧУН", content);
                    File.Delete(pdf);
                    return null;
                }
            }, touch: true);
            SignedOnceWithACopy(journaled, x);
        }
    }
}
