using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Albeno.Tests.PosTill
{
    /// <summary>
    /// Refunds by receipt in the main window (the additional buttons Back and BackSplit, the sector's return type 3): a
    /// receipt paid earlier is looked up by its number, the returned counts typed in the list, the buyer's tax number
    /// given, and the refund signed by the fiscal service as a refund of that receipt, printed and saved linked to it.
    /// </summary>
    [Collection("PosTill")]
    public class RefundTests
    {
        readonly TillFixture fixture;
        string[] seen;

        public RefundTests(TillFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>Bread and milk (204.99) paid in cash: the saved receipt's header.</summary>
        JArray Sale(Window till)
        {
            till.Type("1001\n1002\n");
            return fixture.PayCash(till, "204.99");
        }

        /// <summary>The additional button labelled with string N opens the refund of this receipt; the list gets these steps,
        /// then F11 (OnYes), the amount confirmed and the buyer's tax number typed.</summary>
        void Refund(Window till, int label, JArray receipt, params string[] list)
        {
            till.Answer("AdditionalButtons", "#" + label);
            till.Answer("Backs", new[] { "=" + receipt[3], "OnEnter" }.Concat(list).Concat(new[] { "OnYes" }).ToArray());
            till.Answer("Permit", "buttonOk_Clicked");
            till.Answer("PredefinedListTextBoxInput", "=101010101", "OnEnter");
            TillFixture.Other(till);
            seen = till.Seen();
            TillFixture.Quiet(till.Unexpected());
            TillFixture.Quiet(till.Thrown());
        }

        [Fact]
        public void TwoItemsOfASavedReceiptAreRefundedSignedAsItsRefundPrintedAndSavedLinkedToIt()
        {
            Window till = fixture.LogOn();
            JArray sale = Sale(till);
            int printed = fixture.Printer.Text.Length;
            Refund(till, 124, sale, "=1", "OnEnter", "=1", "OnEnter");

            var refund = fixture.Rows("pos_DnevniRacunZaglavlje").Last();
            Assert.Equal(-204.99m, (decimal)refund[7]);
            Assert.Equal((string)sale[1], (string)refund[12]);
            var lines = fixture.Rows("pos_DnevniRacunStavka").Where(l => (long)l[1] == (long)refund[0]).ToList();
            Assert.Equal(new[] { 1001, 1002 }, lines.Select(l => (int)l[3]));
            Assert.All(lines, l => Assert.Equal(-1m, (decimal)l[6]));
            Assert.Equal(-204.99m, fixture.Rows("pos_DnevniRacunFinTransakcija").Where(p => (long)p[1] == (long)refund[0]).Sum(p => (decimal)p[5]));
            var original = fixture.Rows("esir_Zurnal").First(j => (string)j[2] == (string)sale[1]);
            // The refund (not its copy) refers to the original's number.
            var journal = fixture.Rows("esir_Zurnal").Last(j => ((string)j[7]).Contains("\"invoiceType\":\"Normal\",\"transactionType\":\"Refund\""));
            Assert.Contains("\"referentDocumentNumber\":\"" + original[3] + "\"", (string)journal[7]);
            string slip = fixture.Printer.Text.Substring(printed);
            Assert.Contains("РЕФУНДАЦИЈА", slip);
            // The tax of the bread's 20 % (10,83) and the milk's 10 % (12,73).
            Assert.Contains("23,56", slip);
            Assert.Contains("204,99", slip);
        }

        [Fact]
        public void ARefundLeavesOnlyTheRestReturnableAndAReceiptRefundedInFullNothing()
        {
            Window till = fixture.LogOn();
            // Bread and milk sold, and three more milks voided from the list (saved as +3 and -3), which are not returnable.
            till.Type("1001\n1002\n3*1002\n^L^D^L");
            JArray sale = fixture.PayCash(till, "204.99");
            Assert.Equal(-3m, (decimal)fixture.Rows("pos_DnevniRacunStavka").Last()[6]);
            // The bread returned, then the list holds only the milk (its first row), then nothing.
            Refund(till, 124, sale, "=1", "OnEnter");
            Refund(till, 124, sale, "=1", "OnEnter");
            var refunds = fixture.Rows("pos_DnevniRacunZaglavlje").SkipWhile(h => (string)h[1] != (string)sale[1]).Skip(1).ToList();
            Assert.Equal(new[] { 1001, 1002 }, refunds.Select(r => (int)fixture.Rows("pos_DnevniRacunStavka").Single(l => (long)l[1] == (long)r[0])[3]));

            // Another sale's cash in the drawer (without, the till refuses any refund), then the first receipt again.
            Sale(till);
            till.Answer("AdditionalButtons", "#124");
            till.Answer("Message", "Close");
            till.Answer("Backs", "=" + sale[3], "OnEnter", "Close");
            TillFixture.Other(till);
            Assert.Contains(till.Seen(), s => s.StartsWith("Message: Receipt doesn’t contain items that can be returned"));
            Assert.Empty(till.Unexpected());
            Assert.Equal(refunds.Count + 1, fixture.Rows("pos_DnevniRacunZaglavlje").SkipWhile(h => (string)h[1] != (string)sale[1]).Count() - 1);
        }

        /// <summary>The refund's payment (6) is in the X and the Z report's payments, which then add up to their TOTAL.</summary>
        [Fact]
        public void TheReportsPaymentsAddUpToTheirTotalWithARefund()
        {
            Window till = fixture.LogOn();
            Refund(till, 124, Sale(till), "=1", "OnEnter");
            // The Z report waits for the session's end.
            MainWindowJobsTests.EndSession(till);
            // No replication agent runs here: the Z's transfer of the day's end is reported as failed.
            till.Answer("Message", "Close");
            foreach (string report in new[] { "OnX", "OnZ" })
                Assert.Contains(fixture.ReportPayments(till, report), l => l.StartsWith("Povrat:"));
        }

        [Fact]
        public void ASplitRefundRefundsTheWholeReceiptAndSellsTheKeptItemsOnANewOne()
        {
            Window till = fixture.LogOn();
            JArray sale = Sale(till);
            // Bread returned, milk kept: the whole receipt is refunded and the milk sold again on a new receipt.
            Refund(till, 195, sale, "=1", "OnEnter", "OnEnter");
            Assert.Contains(seen, s => s.StartsWith("Permit: 65.00"));

            var headers = fixture.Rows("pos_DnevniRacunZaglavlje").SkipWhile(h => (string)h[1] != (string)sale[1]).ToList();
            Assert.Equal(3, headers.Count);
            JToken refund = headers[1], kept = headers[2];
            Assert.Equal(-204.99m, (decimal)refund[7]);
            Assert.Equal((string)sale[1], (string)refund[12]);
            Assert.Equal(2, fixture.Rows("pos_DnevniRacunStavka").Count(l => (long)l[1] == (long)refund[0] && (decimal)l[6] == -1m));
            Assert.Equal(139.99m, (decimal)kept[7]);
            Assert.Equal(1002, (int)fixture.Rows("pos_DnevniRacunStavka").Single(l => (long)l[1] == (long)kept[0])[3]);
            Assert.Equal(139.99m, (decimal)fixture.Rows("esir_Zurnal").Single(j => (string)j[2] == (string)kept[1])[5]);
            Assert.Contains(fixture.Rows("pos_RacunZaglavljePovratVeza"), v => (string)v[0] == (string)kept[1] && (string)v[1] == (string)refund[1]);
        }
    }
}
