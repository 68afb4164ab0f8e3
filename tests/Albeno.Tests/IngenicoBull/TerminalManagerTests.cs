using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Albeno.IngenicoBull;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.IngenicoBull
{
    /// <summary>
    /// The till's calls on ITerminalManager (027 BullEcrApiPosTerminal) against the PIN pad
    /// stand-in on a socat pty linked as COM81 in the working directory.
    /// </summary>
    public class TerminalManagerTests
    {
        private class SequencePersister : ISequencePersister
        {
            private ushort sequence;
            public ushort Load() { return sequence; }
            public void Save(ushort sequence) { this.sequence = sequence; }
        }

        private static ITerminalManager Connect(int timeout = 5)
        {
            var configuration = new TerminalConfiguration
            {
                Port = 81, LoginRepeat = 1, AuthorizationTimeout = timeout, AmountExponent = 2, AmountCurrency = 941
            };
            ITerminalManager manager = new TerminalManagerFactory().Create(configuration, new SequencePersister());
            manager.Connect();
            return manager;
        }

        [Fact]
        public void LoginSaleLastTransactionAndVoid()
        {
            using (var pad = new BullPinPad("COM81"))
            {
                var manager = Connect();
                var display = new List<string>();
                manager.OnDisplayMessageHandler += (sender, message) => display.Add(message);

                manager.Login("7", "1234");
                var sale = manager.Authorize(12.34m);
                var last = manager.LastTransactionData(1);
                var voided = manager.VoidLast(sale.AuthorizationCode, sale.TransactionNumber);
                var again = manager.VoidLast(sale.AuthorizationCode, sale.TransactionNumber);
                manager.Disconnect();

                Assert.Equal(new[] { "7" }, pad.Logins);
                Assert.Equal(CommandResponseStatusType.Success, sale.ResponseStatusType);
                Assert.Equal(new object[] { 1234ul, "A00001", "001", "************1234", "****", "VISA", "12345678", "A0000000031010", "Chip", "ODOBRENO" },
                    new object[] { sale.Amount1, sale.AuthorizationCode, sale.TransactionNumber, sale.CardNumber, sale.ExpirationDate, sale.CardType, sale.TID, sale.AID, sale.CardReaderInfo, sale.DisplayMessage });
                Assert.Contains("OBRADA U TOKU...", display);
                Assert.Contains("UNOS PIN-a USPEŠAN", display);
                Assert.Equal(sale.AuthorizationCode, last.AuthorizationCode);
                Assert.Equal(CommandResponseStatusType.Success, voided.ResponseStatusType);
                Assert.Equal("STORNO", voided.TransactionName);
                Assert.Equal(CommandResponseStatusType.Rejected, again.ResponseStatusType);
            }
        }

        [Fact]
        public void CloseDayReturnsTheBatchTotals()
        {
            using (new BullPinPad("COM81"))
            {
                var manager = Connect();
                manager.Authorize(10m);
                var sale = manager.Authorize(5.5m);
                manager.VoidLast(sale.AuthorizationCode, sale.TransactionNumber);
                var response = manager.CloseDay("7");
                manager.Disconnect();

                Assert.Equal("3;1000", response.OptionalAdministrativeResponseDataField1);
                Assert.Equal(new[] { "12345678", "0001" }, new[] { response.CardTotal.Tid, response.CardTotal.Bid });
                var total = response.CardTotal.CardTotal.Single();
                Assert.Equal(new object[] { "VISA", 2, 1550L, 1, 550L },
                    new object[] { total.CardName, total.DebitsNumberOf, total.DebitsAmount, total.CreditsNumberOf, total.CreditsAmount });
            }
        }

        [Fact]
        public void DeclinedAndUnansweredSales()
        {
            using (var pad = new BullPinPad("COM81") { DeclinedAmount = 999 })
            {
                var manager = Connect(1);
                var declined = manager.Authorize(9.99m);
                pad.Answers = false;
                Assert.Throws<AuthorizationFailureException>(() => manager.Authorize(1m));
                manager.Disconnect();

                Assert.Equal(CommandResponseStatusType.Rejected, declined.ResponseStatusType);
                Assert.Equal("ODBIJENO", declined.DisplayMessage);
            }
        }

        [Fact]
        public void SilentTerminalTimesOut()
        {
            using (new BullPinPad("COM81") { Acknowledges = false })
            {
                var manager = Connect();
                var sale = Assert.Throws<IngenicoBullApiException>(() => manager.Authorize(1m));
                Assert.Throws<IngenicoBullException>(() => manager.Login("7", "1234"));
                manager.Disconnect();

                Assert.IsType<CommunicationTimeoutException>(sale.InnerException);
            }
        }

        [Fact]
        public void StatusTheTerminalSendsAsTheTillConnectsIsShown()
        {
            // The pad's status event (82, authorisation started) is on the line when the port opens; it
            // races the start of the till's event thread, so the till connects twenty times.
            for (int i = 0; i < 20; i++)
            {
                using (var pad = new SocatPty("COM81"))
                {
                    byte[] message = Encoding.ASCII.GetBytes("820001000102\x03");
                    pad.Write(new byte[] { 0x02 }.Concat(message).Concat(new[] { message.Aggregate((byte)0, (x, y) => (byte)(x ^ y)) }).ToArray());
                    var configuration = new TerminalConfiguration
                    {
                        Port = 81, LoginRepeat = 1, AuthorizationTimeout = 5, AmountExponent = 2, AmountCurrency = 941
                    };
                    ITerminalManager manager = new TerminalManagerFactory().Create(configuration, new SequencePersister());
                    var shown = new ManualResetEvent(false);
                    manager.OnDisplayMessageHandler += (sender, text) => { if (text == "OBRADA U TOKU...") shown.Set(); };
                    manager.Connect();
                    bool wasShown = shown.WaitOne(2000);
                    manager.Disconnect();

                    Assert.True(wasShown);
                }
            }
        }
    }
}
