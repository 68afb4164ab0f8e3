using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Albeno.Pos.Hosts;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// The receipt's and the session's own jobs in the main window, through its additional buttons where the cashier finds
    /// them: hold and recall, reset, a discount on a line, the drawer, cash in and out, the end of the session, the X and Z
    /// reports with the day's end, and local mode through the supervisor dialog.
    /// </summary>
    [Collection("PosTill")]
    public class MainWindowJobsTests
    {
        readonly TillFixture fixture;

        public MainWindowJobsTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>The additional button labelled with string N touched (refused while it is disabled).</summary>
        internal static void Additional(Window till, int label)
        {
            till.Answer("AdditionalButtons", "#" + label);
            TillFixture.Other(till);
        }

        /// <summary>Reset voids every line; Cash (Alt+X, or its button on a touch screen) then closes the voided receipt with
        /// nothing to pay, once confirmed: its draft saved with no total, the receipt empty.</summary>
        void Reset(Window till)
        {
            till.Answer("Permit", "buttonOk_Clicked");
            Additional(till, 54);
            TillFixture.Quiet(till.Thrown());
            Assert.Equal("0", till.Read("receiptsMaster.AddsLive"));
            Assert.Equal(0m, decimal.Parse(till.Read("receiptsMaster.Receipt.Total"), CultureInfo.InvariantCulture));
            int saved = fixture.Rows("pos_DnevniRacunZaglavlje").Count;
            till.Answer("Permit", "buttonOk_Clicked");
            // Pressed only while shown and enabled (Window.Press).
            TillFixture.Cash(till);
            TillFixture.Quiet(till.Unexpected());
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));
            Assert.Equal(saved + 1, fixture.Rows("pos_DnevniRacunZaglavlje").Count);
            Assert.Equal(0m, (decimal)fixture.Rows("pos_DnevniRacunZaglavlje").Last()[7]);
        }

        [Fact]
        public void AHeldReceiptIsRecalledOntoTheEmptyOneAndResetDropsIt()
        {
            Window till = fixture.LogOn();
            // Nothing to hold or drop yet.
            Additional(till, 51);
            Assert.Contains(till.Thrown(), s => s.Contains("#51 is disabled"));
            Assert.Contains(till.Unexpected(), s => s.StartsWith("AdditionalButtons still open"));
            till.Type("1001\n1002\n");
            Additional(till, 51);
            TillFixture.Quiet(till.Thrown());
            Assert.Equal("1", till.Read("receiptsMaster.Holds"));
            Assert.Equal("0", till.Read("receiptsMaster.Receipt.Items.Count"));

            Additional(till, 51);
            Assert.Equal("0", till.Read("receiptsMaster.Holds"));
            Assert.Equal("204.99", till.Read("receiptsMaster.Receipt.Total"));
            Reset(till);
            TillFixture.Quiet(till.Unexpected());
        }

        [Fact]
        public void OnATouchScreenCashClosesAVoidedReceiptAndTheClerkLogsOff()
        {
            Window till = fixture.LogOn(touch: true);
            till.Touch("digitsMaster", "1001\n");
            // Reset then touches Cash, shown on the touch screen.
            Assert.Equal("True", till.Read("buttonCash.Visible"));
            Reset(till);
            fixture.LogOff(touch: true);
        }

        [Fact]
        public void ADiscountByAClerkWithoutTheRightLowersTheLineOnceAnotherAuthorisesIt()
        {
            Window till = fixture.LogOff();
            till.Type("2222\n");
            Assert.Equal("False", till.Read("buttonDiscount.Enabled"));
            till.Type("1001\n");
            Assert.Equal("True", till.Read("buttonDiscount.Enabled"));
            // 2222's own password is refused (the dialog stays, its text deleted), 1111's grants the discount.
            till.Answer("Rights", "=2222", "OnEnter", "OnDelete", "OnDelete", "OnDelete", "OnDelete", "=1111", "OnEnter");
            till.Answer("Message", "Close");
            till.Answer("DiscountDialog", "=10", "OnEnter");
            till.Type("^T");
            Assert.Contains(till.Seen(), s => s.StartsWith("Message:"));
            Assert.Equal("58.50", till.Read("receiptsMaster.Receipt.Total"));
            TillFixture.Quiet(till.Unexpected());
            fixture.PayCash(till, "58.50");
            // 2222's session ends (a Z report waits for every session's end).
            EndSession(till);
        }

        [Fact]
        public void ADiscountOnTheLinePickedInTheListLowersThatLineAlone()
        {
            Window till = fixture.LogOn();
            // Alt+L, Up (the bread lit), Alt+T with 10 %: the window, repainted behind the dialog, stays.
            till.Answer("DiscountDialog", "=10", "OnEnter");
            till.Type("1001\n1002\n^L↑^T");
            TillFixture.Quiet(till.Thrown());
            Assert.Equal("True", till.Read("Visible"));
            Assert.Equal("198.49", till.Read("receiptsMaster.Receipt.Total"));
            till.Type("^L");
            fixture.PayCash(till, "200");
            // Signed with the bread's lowered price, the milk's as it was.
            string signed = (string)fixture.Rows("esir_Zurnal").Last()[6];
            Assert.Contains("Hleb beli 500g (Ђ)\n         58,50", signed);
            Assert.Contains("Mleko 1l (Е)\n        139,99", signed);
            Assert.Contains("198,49", signed);
        }

        [Fact]
        public void TheDrawerOpensAndItsOpeningIsLogged()
        {
            Window till = fixture.LogOn();
            int logged = fixture.Rows("pos_OtvaranjeFijokeLog").Count, sent = fixture.Printer.Received.Length;
            // The demo's layout opens it from the main window, by Alt+W without touch (the additional one is another layout's).
            Assert.Equal("True", till.Read("buttonDrawer.Enabled"));
            till.Type("^W");
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            var log = fixture.Rows("pos_OtvaranjeFijokeLog");
            Assert.Equal(logged + 1, log.Count);
            Assert.Equal(1, (int)log.Last()[2]);
            Assert.True(fixture.Printer.Received.Length > sent);
        }

        /// <summary>The sector's external program (static item 8522) ends without showing a window: its button (string 948)
        /// says it did not start, and the window goes on.</summary>
        [Fact]
        public void AnExternalProgramThatShowsNoWindowIsReportedAndTheTillGoesOn()
        {
            var run = Task.Run(() => (string)fixture.Run((till, port) =>
            {
                till.Answer("MessageAlert", "Close");
                Additional(till, 948);
                return string.Join("\n", till.Seen());
            }, (StaticItemType.EnableExternalAppInvoke, StaticItemDataType.String, "/bin/true")));
            Assert.True(run.Wait(TimeSpan.FromSeconds(90)), "the till still waits for the program's window");
            Assert.Contains("MessageAlert:", run.Result);
        }

        [Fact]
        public void TheLastReceiptIsCopiedFromTheJournal()
        {
            Window till = fixture.LogOn();
            till.Type("1001\n");
            fixture.PayCash(till, "65");
            var original = fixture.Rows("esir_Zurnal").Last();
            int printed = fixture.Printer.Text.Length;
            // Typed as the receipt shows it (its PFR number), then printed (Alt+F7 or the Print button).
            till.Answer("Journal", "'" + (string)original[3], "OnEnter", "btnPrintSelect_Clicked", "OnEscape");
            Additional(till, 291);
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            var copy = fixture.Rows("esir_Zurnal").Last();
            Assert.Equal("CS", (string)copy[11]);
            Assert.Contains("\"referentDocumentNumber\":\"" + original[3] + "\"", (string)copy[7]);
            string slip = fixture.Printer.Text.Substring(printed);
            Assert.Contains("ОВО НИЈЕ ФИСКАЛНИ РАЧУН", slip);
            Assert.Contains("Реф. број:" + ((string)original[3]).PadLeft(30), slip);
            Assert.Contains("Hleb beli 500g", slip);
        }

        [Fact]
        public void ACoverIsChosenFromTheDepositsAlone()
        {
            Window till = fixture.LogOn();
            Assert.Equal("True", till.Read("buttonSearchCovers.Enabled"));
            // "L" is in every seeded item's name; the first one listed is taken.
            till.Answer("Search", "=L", "OnEnter", "OnEnter");
            till.Type("^E");
            TillFixture.Quiet(till.Unexpected());
            Assert.Equal("15.00", till.Read("receiptsMaster.Receipt.Total"));
            Reset(till);
        }

        /// <summary>The deposit kind at this row of the list (0 in, 1 out) with this amount.</summary>
        void Deposit(Window till, int row, string amount)
        {
            till.Answer("Deposits", "=" + new string('↓', row) + amount, "OnEnter");
            Additional(till, 50);
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
        }

        [Fact]
        public void CashGoesInAndOutOfTheDrawer()
        {
            Window till = fixture.LogOn();
            int kept = fixture.Rows("pos_StanjeKase").Count;
            Deposit(till, 0, "500");
            Deposit(till, 1, "200");
            var rows = fixture.Rows("pos_StanjeKase");
            Assert.Equal(kept + 2, rows.Count);
            Assert.Equal(500m, (decimal)rows[kept][3]);
            Assert.Equal(-200m, (decimal)rows[kept + 1][3]);
            Assert.Contains("DEPOZIT ULAZ", fixture.Printer.Text);
            Assert.Contains("DEPOZIT IZLAZ", fixture.Printer.Text);
        }

        /// <summary>The clerk's session ended from the additional buttons (its X report and the question answered).</summary>
        internal static void EndSession(Window till)
        {
            till.Answer("Permit", "buttonOk_Clicked");
            // No replication agent runs here: the on-demand transfer to the server is reported as failed.
            till.Answer("Message", "Close");
            Additional(till, 52);
            TillFixture.Quiet(till.Thrown());
            Assert.Equal("0", till.Read("Ptr"));
        }

        [Fact]
        public void TheSessionEndsAndTheZReportClearsTheDay()
        {
            Window till = fixture.LogOn();
            till.Type("1001\n");
            fixture.PayCash(till, "65");
            EndSession(till);
            Assert.DoesNotContain(fixture.Rows("pos_PrijavaRada"), s => s[7].Type == Newtonsoft.Json.Linq.JTokenType.Null);

            decimal day = fixture.Report(till, "OnX");
            Assert.True(day >= 65m, day.ToString());
            int ends = fixture.Rows("pos_KrajDana").Count;
            till.Answer("Message", "Close");
            Assert.Equal(day, fixture.Report(till, "OnZ"));
            Assert.Equal(ends + 1, fixture.Rows("pos_KrajDana").Count);

            // The next X finds nothing sold since the Z.
            till.Answer("Rights", "=1111", "OnEnter");
            till.Answer("Reports", "OnX", "buttonEnd_Clicked");
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("Message", "Close");
            till.Type("^R");
            Assert.Contains(till.Seen(), s => s.StartsWith("Message:") && s.Contains("Invalid generating report"));
            TillFixture.Quiet(till.Unexpected());
        }

        [Fact]
        public void ThePricesAndTheLpfrInfoOpenFromTheLogOnPage()
        {
            Window till = fixture.LogOff();
            // Before anyone logs on the price check asks for company 0: the item of any company; an unknown code is refused.
            till.Answer("Message", "Close");
            Assert.Equal("Mleko 1l 139.99 | Hleb beli 500g 65.00 | none", (string)till.Run(Prices, 0));
            till.Answer("LpfrInfo", "Close");
            till.Type("^I");
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
            var seen = till.Seen();
            Assert.Contains(seen, s => s.StartsWith("Prices:"));
            Assert.Single(seen, s => s.StartsWith("Message:"));
            Assert.Contains(seen, s => s.StartsWith("LpfrInfo:"));
        }

        /// <summary>Prices (Alt+P) with the milk's bar code, the bread's code and an unknown code: what it shows for each.</summary>
        static object Prices(Window till, int port)
        {
            var shown = new System.Collections.Generic.List<string>();
            till.Answer("Prices", form =>
            {
                var price = Window.Controls(form).OfType<Albeno.Pos.UI.Controls.Price>().Single();
                foreach (string code in new[] { "8600000000024", "1001", "4711" })
                {
                    Window.Steps(form, "=" + code, "OnEnter");
                    var record = (Albeno.Pos.ReceiptRecord)Window.Member(price, "_Record");
                    shown.Add(record == null ? "none" : record.Fiscal.NameItemScreenDisplay + " " + record.Price.ToString("0.00", CultureInfo.InvariantCulture));
                }
                Window.Steps(form, "OnEscape");
            });
            till.Type("^P");
            return string.Join(" | ", shown);
        }

        /// <summary>The day's password for local mode (LocalPasswordCalculator): the weekday's letter and the digit sums of day, month, year.</summary>
        static string LocalPassword()
        {
            DateTime today = DateTime.Today;
            Func<int, int> sum = n => n.ToString(CultureInfo.InvariantCulture).Sum(c => c - '0');
            return "PUSCPSN"[((int)today.DayOfWeek + 6) % 7] + string.Concat(sum(today.Day), sum(today.Month), sum(today.Year));
        }

        [Fact]
        public void LocalModeIsGrantedTo1111AndRefusedTo2222UntilTheSessionEnds()
        {
            Window till = fixture.LogOff();
            till.Answer("Rights", "=2222", "OnEnter", "OnEscape");
            till.Answer("Message", "Close");
            till.Type("^L");
            Assert.DoesNotContain(till.Seen(), s => s.StartsWith("TextDialog:"));
            Assert.Equal("True", till.Read("buttonLocal.Enabled"));

            till.Answer("Rights", "=1111", "OnEnter");
            till.Answer("TextDialog", "=" + LocalPassword(), "OnEnter");
            till.Answer("Message", "Close");
            till.Type("^L");
            TillFixture.Quiet(till.Unexpected());
            Assert.Equal("False", till.Read("buttonLocal.Enabled"));

            EndSession(fixture.LogOn());
            Assert.Equal("True", till.Read("buttonLocal.Enabled"));
        }
    }
}
