using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// The additional buttons for documents, partners and free items in the main window: what each keeps on the
    /// back office (the central SQL stand-in) and on the till, and the bills they print through the fiscal service.
    /// </summary>
    [Collection("PosTill")]
    public class DocumentsTests
    {
        readonly TillFixture fixture;

        public DocumentsTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The cashier puts cash in the drawer (the document buttons refuse to work without it).</summary>
        static void Deposit(Window till)
        {
            till.Answer("Deposits", "=1000", "OnEnter");
            till.Press("buttonDeposit_Clicked");
        }

        /// <summary>A bill of item 1001 begun after the deposit; how much the printer had printed before it.</summary>
        int Bill(Window till)
        {
            Deposit(till);
            till.Type("1001\n");
            return fixture.Printer.Text.Length;
        }

        static void Quiet(Window till)
        {
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
        }

        JToken Document(int type) => fixture.CentralRows("pos_Dokument").Last(d => (int)d[1] == type);

        JArray Items(JToken document) => new JArray(fixture.CentralRows("pos_DokumentStavka").Where(i => (long)i[1] == (long)document[0]));

        [Fact]
        public void AFreeItemIsIssuedByItsBarcodeWithTheQuantityTheBarcodeStandsFor()
        {
            Window till = fixture.LogOn();
            till.Answer("TextDialog", "=2900000000015", "OnEnter");
            till.Press("buttonFreeTradeItems_Clicked");
            Quiet(till);
            var issued = fixture.Rows("pos_GratisArtikalIzdat").Last();
            Assert.Equal(1001, (int)issued[2]);
            Assert.Equal(2, (int)issued[3]);

            till.Answer("TextDialog", "=2900000000022", "OnEnter");
            till.Answer("Message", "Close");
            till.Press("buttonFreeTradeItems_Clicked");
            Assert.Contains(till.Seen(), s => s.StartsWith("Message:"));
            Assert.Single(fixture.Rows("pos_GratisArtikalIzdat"));
        }

        /// <summary>The loyalty customer's sign-in (TillFixture.LoyaltySignIn), which shows the promo coupon button.</summary>
        void LoyaltySignIn(bool used) => fixture.ChangeData(false, tables => TillFixture.LoyaltySignIn(tables, used));

        [Fact]
        public void APromoCouponIsKeptForTheLoyaltyCardSignedIn()
        {
            LoyaltySignIn(true);
            try
            {
                Window till = fixture.LogOn();
                // The button's Visible (Master.PasswordStartLogon.cs) is the sign-in setting as the log-on read it.
                Assert.Equal("True", till.Read("host.User.Point.UseLoyalty"));
                int kept = fixture.Rows("pos_KarticaPromoKupon").Count;
                till.Answer("AdditionalButtons", "#560");
                till.Answer("CardDialog", "=1000009", "OnEnter");
                till.Answer("TextDialog", "=20261214", "OnEnter");
                TillFixture.Other(till);
                Quiet(till);
                var coupon = fixture.Rows("pos_KarticaPromoKupon").Skip(kept).Single();
                Assert.Equal("1000009", (string)coupon[3]);
                Assert.Equal("20261214", (string)coupon[4]);

                // A card that passes its check digit but that the back office does not know (sp_posProveriBrojKarticeLoyalty).
                till.Answer("CardDialog", "=79927398713", "OnEnter");
                till.Answer("Message", "Close");
                till.Press("buttonPromotionalCoupon_Clicked");
                Assert.Contains(till.Seen(), s => s.StartsWith("Message:") && s.Contains("ne postoji"));
                Quiet(till);
                Assert.Equal(kept + 1, fixture.Rows("pos_KarticaPromoKupon").Count);
            }
            finally
            {
                LoyaltySignIn(false);
            }
        }

        [Fact]
        public void APartnerIsChosenForTheBillWhichIsPaidByTransferAndKeptOnTheBackOffice()
        {
            Window till = fixture.LogOn();
            Deposit(till);
            till.Type("1001\n");
            till.Answer("Partners", "=SKOLA", "OnEnter", "buttonOk_Clicked");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("PredefinedListBuyerIdHelper", "buttonSales_Clicked");
            till.Press("buttonPartner_Clicked");
            Quiet(till);
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));

            JToken bill = Document(6);
            Assert.Equal(2, (int)bill[5]);
            Assert.Equal(1001, (int)Items(bill).Single()[2]);
            JToken payment = fixture.Rows("pos_DnevniRacunFinTransakcija").Last();
            Assert.Equal(8, (int)payment[2]);
            Assert.Equal(65m, (decimal)payment[5]);
        }

        /// <summary>A person's pro-forma is saved, then brought back by its number (on the touch screen: the search's keypads are
        /// hidden in keyboard mode) and paid by web credit with the rest in cash as a fiscal bill.</summary>
        [Fact]
        public void AProFormaForAPersonIsSavedOnTheBackOfficeAndBroughtBackToBePaidAsAFiscalBill()
        {
            Window till = fixture.LogOn(true);
            Deposit(till);
            till.Type("1002\n");
            till.Answer("Permit", "buttonSpecial_Clicked");
            till.Answer("TextBoxInputLetterNumeric", "=MARKO", "OnEnter", "=BULEVAR", "OnEnter", "=BEOGRAD", "OnEnter", "=NAPOMENA", "OnEnter");
            till.Answer("PartnersDays", "=7", "OnEnter");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Press("buttonInvoice_Clicked");
            Quiet(till);
            JToken proForma = Document(2);
            Assert.Equal("MARKO,BULEVAR,BEOGRAD,NAPOMENA", (string)proForma[9]);
            Assert.Equal(139.99m, (decimal)Items(proForma).Single()[9]);
            Assert.False((bool)proForma[16]);

            int printed = fixture.Printer.Text.Length;
            till.Answer("Permit", "buttonSpecial_Clicked");
            till.Answer("Persons", "=" + (long)proForma[0], "OnEnter");
            till.Answer("PersonsBasket", "buttonOk_Clicked");
            till.Answer("PaidsWebCredit", "=100", "OnEnter", "OnEnter");
            till.Answer("Paids", "=50", "OnEnter", "buttonOk_Clicked");
            till.Press("buttonInvoice_Clicked");
            Quiet(till);
            // The pro-forma closed as printed (sp_PosProfakturaFizLiceKraj) with the GUID of the receipt saved for it.
            JToken closed = fixture.CentralRows("pos_Dokument").First(d => (long)d[0] == (long)proForma[0]);
            JToken saved = fixture.Rows("pos_DnevniRacunZaglavlje").Last();
            Assert.True((bool)closed[16]);
            Assert.Equal((string)saved[1], (string)closed[13]);
            long receipt = (long)saved[0];
            var payments = fixture.Rows("pos_DnevniRacunFinTransakcija").Where(p => (long)p[1] == receipt).ToList();
            Assert.Equal(100m, (decimal)payments.Single(p => (int)p[2] == 12)[5]);
            Assert.Equal(39.99m, payments.Where(p => (int)p[2] == 1).Sum(p => (decimal)p[5]));
            Assert.True(fixture.Until(() => fixture.Printer.Text.Substring(printed).Contains("100,00")));
        }

        /// <summary>The bill's items (1002 added) kept as an administrative ban for employee ANA, the bill paid with it.</summary>
        static void Ban(Window till)
        {
            till.Type("1002\n");
            till.Answer("Employees", "=ANA", "OnEnter", "OnEnter");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Press("buttonAdministrativeBan_Clicked");
            Quiet(till);
        }

        /// <summary>The bill finished as an embassy's (Other, the embassy bill's button), for the VAT-exempt partner AMBASADA.</summary>
        static void Embassy(Window till)
        {
            till.Answer("AdditionalButtons", "#732");
            // The choice's button captioned as the embassy (733).
            till.Answer("Permit", "#733");
            // Only the partners exempt from VAT are offered: the embassy, not SKOLA, which the search would list first.
            till.Answer("Partners", "=OLA", "OnEnter", "buttonOk_Clicked");
            till.Answer("PredefinedListTextBoxInput", "=123456", "buttonSales_Clicked");
            till.Answer("PredefinedListTextBoxInput", "Down", "=ZP1", "buttonSales_Clicked");
            till.Answer("Paids", "=100", "OnEnter", "buttonOk_Clicked");
            TillFixture.Other(till);
            Quiet(till);
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
        }

        /// <summary>After a cash sale, an embassy bill (its exempt tax paid as 652) and a ban (payment 9) the X and the Z report
        /// list each payment under its own name, and their payments add up to TOTAL.</summary>
        [Fact]
        public void TheReportsListTheEmbassyBillsAndTheBansPaymentsByName()
        {
            Window till = fixture.LogOn(true);
            Bill(till);
            fixture.PayCash(till, "65");
            till.Type("1001\n");
            Embassy(till);
            Ban(till);
            MainWindowJobsTests.EndSession(till);
            // No replication agent runs here: the Z's transfer of the day's end is reported as failed.
            till.Answer("Message", "Close");
            foreach (string report in new[] { "OnX", "OnZ" })
            {
                var names = fixture.ReportPayments(till, report).Select(l => l.Substring(0, l.IndexOf(':'))).ToList();
                Assert.Equal(names.Distinct(), names);
                Assert.Contains("Gotovina", names);
                Assert.Contains("Oslobodjenje od PDV", names);
                Assert.Contains("Administrativna zabrana", names);
            }
        }

        [Fact]
        public void AnAdministrativeBanIsKeptForTheEmployeeAndTheBillPaidWithIt()
        {
            Window till = fixture.LogOn(true);
            Ban(till);
            JToken ban = Document(3);
            Assert.Equal(2, (int)ban[6]);
            Assert.Equal(1002, (int)Items(ban).Single()[2]);
            Assert.Equal(9, (int)fixture.Rows("pos_DnevniRacunFinTransakcija").Last()[2]);
        }

        [Fact]
        public void TheDocumentsListedForTheTillArePrintedAsFiscalBillsOnce()
        {
            Window till = fixture.LogOn();
            string archive = Path.Combine("ImportDokumenti", "Archive");
            Directory.CreateDirectory(archive);
            int archived = Directory.GetFiles(archive).Length;
            File.WriteAllText(Path.Combine("ImportDokumenti", "DocumentsPos.txt"), "1\n");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("MessageAlert", "Close");
            till.Press("buttonFiscalPrintImportedDocuments_Clicked");
            Assert.Contains(till.Seen(), s => s.Contains("Printed in total: 1"));
            Quiet(till);
            Assert.True((bool)fixture.CentralRows("pos_Dokument").First(d => (int)d[0] == 1)[16]);
            Assert.False(File.Exists(Path.Combine("ImportDokumenti", "DocumentsPos.txt")));
            Assert.Equal(archived + 1, Directory.GetFiles(archive, "*_DocumentsPos.txt").Length);

            // The list archived, a second run finds none and prints nothing.
            int printed = fixture.Printer.Text.Length;
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("Message", "Close");
            till.Press("buttonFiscalPrintImportedDocuments_Clicked");
            Assert.Contains(till.Seen(), s => s.Contains("(DocumentsPos.txt)"));
            Quiet(till);
            Assert.Equal(printed, fixture.Printer.Text.Length);
        }

        [Fact]
        public void ItemsExportedToADocumentAreImportedOntoAReceiptByTheDocumentsNumber()
        {
            Window till = fixture.LogOn();
            Deposit(till);
            till.Type("3*1001\n");
            till.Answer("Comments", "=NARUDZBINA", "buttonEnd_Clicked");
            till.Press("buttonExportItemsToDocument_Clicked");
            Quiet(till);
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
            JToken order = Document(5);
            Assert.Equal("NAR", (string)order[2]);
            Assert.Equal(3m, (decimal)Items(order).Single()[3]);

            till.Answer("GenericDocumentChoice", "OnEnter");
            till.Answer("TextDialog", "=" + (long)order[0], "OnEnter");
            till.Press("buttonDocument_Clicked");
            Quiet(till);
            Assert.Equal("195.00", till.Read("receiptsMaster.Receipt.Total"));
            fixture.PayCash(till, "200");
        }

        [Fact]
        public void APartnersAdvanceIsFiscalizedAndItsFiscalNumberKeptOnTheBackOffice()
        {
            Window till = fixture.LogOn();
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("Partners", "=GRAD", "OnEnter", "buttonOk_Clicked");
            till.Answer("AdvanceFiscals", "btnSelector_Clicked", "buttonEnd_Clicked");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Press("buttonFiscalAdvance_Clicked");
            Quiet(till);
            JToken advance = fixture.CentralRows("pos_Avans").First(a => (long)a[1] == 55);
            Assert.Equal(1, (int)advance[13]);
            Assert.False(string.IsNullOrEmpty((string)advance[14]));
        }

        [Fact]
        public void AForcedDiscountOfTheChosenPercentageIsGivenOnTheChosenLine()
        {
            Window till = fixture.LogOn();
            Assert.Equal("1", till.Read("discountForcedParametersCollection.Count"));
            till.Type("1001\n");
            till.Answer("ForcedDiscount", "OnEnter");
            till.Answer("ForcedDiscountPercentage", "OnEnter");
            till.Press("buttonForcedDiscountItems_Clicked");
            Quiet(till);
            Assert.Equal("58.50", till.Read("receiptsMaster.Receipt.Total"));
            fixture.PayCash(till, "100");
        }

        [Fact]
        public void AnEmbassyBillIsFinishedWithItsDocumentKeptOnTheBackOffice()
        {
            Window till = fixture.LogOn();
            int printed = Bill(till);
            Embassy(till);
            JToken document = Document(4);
            Assert.Equal(4, (int)document[5]);
            Assert.Equal("~^31:123456~#11:ZP1", (string)document[9]);
            Assert.Equal(1001, (int)Items(document).Single()[2]);
            string slip = fixture.Printer.Text.Substring(printed);
            Assert.Contains("AMBASADA", slip);
            // The exempt partner's bill is signed with the item net of its 20 % tax under the tax-free label.
            Assert.Contains("Hleb beli 500g (Г)", slip);
            Assert.Contains("Укупан износ:" + "54,17".PadLeft(27), slip);
        }

        [Fact]
        public void ACashAccountBillCarriesThePartnersTaxNumberToTheFiscalService()
        {
            Window till = fixture.LogOn();
            int printed = Bill(till);
            till.Answer("AdditionalButtons", "#579");
            till.Answer("Permit", "buttonCancel_Clicked");
            till.Answer("CashAccountBuyersIdButtonChoice", "OnEnter");
            till.Answer("Partners", "=SKOLA", "OnEnter", "buttonOk_Clicked");
            till.Answer("PredefinedListBuyerIdHelper", "buttonSales_Clicked");
            TillFixture.Other(till);
            fixture.PayCash(till, "100");
            Assert.Contains("ИД купца:" + "10:100000003".PadLeft(31), fixture.Printer.Text.Substring(printed));
        }
    }
}
