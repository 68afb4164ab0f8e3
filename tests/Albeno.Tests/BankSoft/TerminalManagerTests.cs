using System;
using System.IO;
using System.Linq;
using PriteRio;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.BankSoft
{
    // The link COM28 lives in the working directory and the setup file beside the tests: run alone.
    [CollectionDefinition("BankSoft terminal", DisableParallelization = true)]
    public class BankSoftCollection : ICollectionFixture<TerminalManagerTests.Till> { }

    [Collection("BankSoft terminal")]
    public class TerminalManagerTests
    {
        public class Till : IDisposable
        {
            public readonly BankSoftTerminal Terminal = new BankSoftTerminal(Path.Combine(Directory.GetCurrentDirectory(), "COM28"));
            public readonly ITerminalManager Manager;

            public Till()
            {
                Terminal.Start();
                string setup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Albeno.Pos.setup");
                string saved = File.Exists(setup) ? File.ReadAllText(setup) : null;
                File.WriteAllText(setup, "<setup ptr=\"7\" />");
                try
                {
                    Manager = new TerminalManagerFactory().Create(new TerminalConfiguration { Port = 28, AuthorizationTimeout = 10 }, new MemorySequencePersister());
                }
                finally
                {
                    if (saved == null) File.Delete(setup); else File.WriteAllText(setup, saved);
                }
                Manager.Connect();
            }

            public void Dispose()
            {
                Manager.Disconnect();
                Terminal.Dispose();
            }
        }

        readonly Till till;

        public TerminalManagerTests(Till till)
        {
            this.till = till;
        }

        [Fact]
        public void SaleForTheSetupTillIsApprovedAndVoided()
        {
            var sale = till.Manager.Authorize(12.34m);

            Assert.True(sale.Approved);
            Assert.Equal("0007", sale.TillNo);
            Assert.Equal("000000001234", sale.Amount);
            Assert.Equal("ОДОБРЕНО", sale.VisualHostResponse.Trim());

            var voided = till.Manager.VoidLast(sale.AuthCode, sale.TransactionCode);
            Assert.True(voided.Approved);
            Assert.Equal(sale.Amount, voided.Amount);
        }

        [Fact]
        public void CloseDayGivesTheTotalsPerCurrency()
        {
            till.Manager.CloseDay();
            till.Terminal.Currency = "0941";
            till.Manager.Authorize(10m);
            till.Manager.Authorize(2.50m);
            till.Terminal.Currency = "0978";
            till.Manager.Authorize(3m);

            var day = till.Manager.CloseDay();

            Assert.Equal("02", day.EodTotalCount);
            Assert.Equal(new[] { "0941 000000001250", "0978 000000000300" }, day.EodTotals.Select(t => t.CurrencyCode + " " + t.Total));
        }

        [Fact]
        public void ReplyWithBadLrcIsAnsweredWithNakAndResent()
        {
            int naks = till.Terminal.NaksReceived;
            till.Terminal.CorruptNextReply = true;

            Assert.True(till.Manager.Authorize(1m).Approved);
            Assert.Equal(naks + 1, till.Terminal.NaksReceived);
        }

        [Fact]
        public void ReplyReadTogetherWithTheAckIsNotLost()
        {
            till.Terminal.AckJoinsReply = true;

            Assert.True(till.Manager.Authorize(4.44m).Approved);
        }

        [Fact]
        public void DeclinedSaleRaisesAuthorizationFailure()
        {
            till.Terminal.DeclineAmount = 13.13m;

            var e = Assert.Throws<AuthorizationFailureException>(() => till.Manager.Authorize(13.13m));
            Assert.Equal("051", e.Response.ReplyCode);
        }
    }
}
