using Albeno.Pos.Hosts;
using System.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// A cashier's sale in the main window (keyboard mode, the demo setup): items by code, by the reader and with a
    /// quantity, a line voided from the list, cash paid and the receipt signed by the fiscal service, printed on the slip
    /// printer and saved; the X report; log-off through the additional buttons and End.
    /// </summary>
    [Collection("PosTill")]
    public class SaleTests
    {
        readonly TillFixture fixture;

        public SaleTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        string Total(Window till) => till.Read("receiptsMaster.Receipt.Total");

        [Fact]
        public void ItemsAreEnteredByCodeByTheReaderAndWithAQuantityAndAnUnknownCodeIsRefused()
        {
            Window till = fixture.LogOn();
            till.Type("1001");
            Assert.Equal("1001", till.Read("promptMaster.Buffer"));
            Assert.Equal("True", till.Read("promptMaster.Visible"));
            till.Type("\n");
            fixture.Reader.Send("8600000000024");
            Assert.True(fixture.Until(() => Total(till) == "204.99"), Total(till));
            till.Type("3*1001\n");
            Assert.Equal("399.99", Total(till));

            till.Answer("MessageAlert", "Close");
            till.Type("4711\n");
            Assert.Contains(till.Seen(), s => s.StartsWith("MessageAlert:"));
            Assert.Equal("399.99", Total(till));
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            fixture.PayCash(till, "400");
        }

        [Fact]
        public void OnlyTheLettersTheSectorListsAreTypedAtThePrompt()
        {
            string typed = (string)fixture.Run((till, port) =>
            {
                till.Type("1A2B");
                return till.Read("promptMaster.Buffer");
            }, (StaticItemType.SpecialCharactersOnPrompt, StaticItemDataType.String, "A"));
            Assert.Equal("1A2", typed);
        }

        [Fact]
        public void ItemsAreTakenFromTheSearchAndAShortcutAndThePriceIsChecked()
        {
            Window till = fixture.LogOn();
            till.Answer("Search", "=HLEB", "OnEnter", "OnEnter");
            till.Type("^I");
            Assert.Equal("65.00", Total(till));
            // The log-on's shortcuts: the second group (Mlecni), its first shortcut touched (below the tags' 60 px).
            till.Set("groupsMaster.Current", 1);
            till.TouchAt("shortcutsMaster", 10, 70);
            Assert.Equal("204.99", Total(till));
            till.Answer("Prices", "=8600000000024", "OnEnter", "OnEscape");
            till.Press("buttonPrice_Clicked");
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            fixture.PayCash(till, "204.99");
        }

        [Fact]
        public void TheLineChosenInTheListIsVoided()
        {
            // List and Void touched (on the keyboard: OnTheKeyboardAloneTheCashierVoidsAndPays).
            Window till = fixture.LogOn(true);
            till.Type("1001\n1002\n");
            Assert.Equal("204.99", Total(till));
            till.Set("pushReceiptList.Pushed", true);
            till.Type("↑");
            till.Press("buttonDelete_Clicked");
            till.Set("pushReceiptList.Pushed", false);
            Assert.Equal("139.99", Total(till));
            TillFixture.Quiet(till.Thrown());
            fixture.PayCash(till, "139.99");
        }

        [Fact]
        public void ACashSaleIsSignedPrintedAndSavedWithItsTotalAndTheNextNumber()
        {
            Window till = fixture.LogOn();
            int saved = fixture.Rows("pos_DnevniRacunZaglavlje").Count;
            till.Type("1001\n1002\n");
            fixture.PayCash(till, "600");

            var header = fixture.Rows("pos_DnevniRacunZaglavlje").Last();
            Assert.Equal(saved + 1, fixture.Rows("pos_DnevniRacunZaglavlje").Count);
            Assert.Equal(204.99m, (decimal)header[7]);
            var journal = fixture.Rows("esir_Zurnal").Last();
            Assert.Equal(204.99m, (decimal)journal[5]);
            Assert.Contains("204,99", fixture.Printer.Text);
            // Each line is signed under its own rate (bread Ђ 20 %, milk Е 10 %), so the signed tax is the saved lines'.
            string signed = (string)journal[6];
            Assert.Contains("Hleb beli 500g (Ђ)", signed);
            Assert.Contains("Mleko 1l (Е)", signed);
            decimal tax = fixture.Rows("pos_DnevniRacunStavka").Where(l => (long)l[1] == (long)header[0]).Sum(l => (decimal)l[14]);
            Assert.Contains("Укупан износ пореза:" + tax.ToString("n2", new System.Globalization.CultureInfo("sr-Latn-RS")).PadLeft(20), signed);

            // The next receipt is numbered on from this one.
            till.Type("1001\n");
            fixture.PayCash(till, "65");
            Assert.Equal((long)header[3] + 1, (long)fixture.Rows("pos_DnevniRacunZaglavlje").Last()[3]);
        }

        [Fact]
        public void ABillPaidPartlyByCardIsSignedWithTheCardUnderCard()
        {
            Window till = fixture.LogOn();
            till.Type("1001\n1002\n");
            // Payments (Alt+P), Card (Alt+C: the first of the list, Platna kartica, payment 3) 100, Cash (Alt+X) the rest, OK (Alt+Y).
            till.Answer("Paids", "^C", "=100", "OnEnter", "^X", "=104.99", "OnEnter", "^Y");
            till.Type("^P");
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
            Assert.Equal(new[] { "Платна картица: 100,00", "Готовина: 104,99" }, fixture.SignedPayments());
        }

        [Fact]
        public void TheXReportNeedsTheRightAndPrintsTheDaysTotals()
        {
            // A sale of the day first: the X report refuses a day without one.
            Window till = fixture.LogOn();
            till.Type("1001\n");
            fixture.PayCash(till, "65");
            till = fixture.LogOff();
            // Clerk 2222 lacks the right to the reports.
            till.Answer("Rights", "=2222", "OnEnter", "OnEscape");
            till.Answer("Message", "Close");
            till.Type("^R");
            Assert.DoesNotContain(till.Seen(), s => s.StartsWith("Reports:"));

            // A sale with a voided line adds what was paid for.
            decimal before = fixture.Report(till, "OnX");
            till = fixture.LogOn();
            till.Type("1001\n1002\n^L^D^L");
            fixture.PayCash(till, "100");
            Assert.Equal(before + 65m, fixture.Report(fixture.LogOff(), "OnX"));
        }

        [Fact]
        public void OnTheKeyboardAloneTheCashierVoidsAndPays()
        {
            Window till = fixture.LogOn();
            // Down on the last line stays there; Up picks the first, which is voided.
            till.Type("1001\n1002\n^L↓↑^D^L");
            Assert.Equal("139.99", Total(till));
            till.Type("^X200\n\n");
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
            Assert.Equal(139.99m, (decimal)fixture.Rows("pos_DnevniRacunZaglavlje").Last()[7]);
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
        }

        [Fact]
        public void OnATouchScreenTheCashierWorksOnTheKeypads()
        {
            Window till = fixture.LogOff(touch: true);
            till.Touch("digitsStart", "1111\n");
            Assert.Equal("1", till.Read("Ptr"));
            till.Touch("digitsMaster", "2*1002\n");
            Assert.Equal("279.98", Total(till));
            till.Press("buttonCash_Clicked");
            till.Touch("digitsMaster", "300\n\n");
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
        }

        [Fact]
        public void TheClerkLogsOffFromTheAdditionalButtonsAndEndStopsTheTill()
        {
            // Alt+O opens Other; Up from none lights the last button that takes a touch, and Log off is the sixth from the end
            // on an empty receipt.
            Window till = fixture.LogOn();
            till.Answer("AdditionalButtons", "Up", "Up", "Up", "Up", "Up", "Up", "OnEnter");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Type("^O");
            Assert.True(fixture.Until(() => till.Read("Ptr") == "0"));
            TillFixture.Quiet(till.Unexpected());

            // F1 on the log-on page.
            till.Press("OnEnd");
            Assert.True(fixture.Until(() => till.Ended));
        }
    }
}
