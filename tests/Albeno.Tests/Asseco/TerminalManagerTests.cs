using System;
using System.IO;
using System.Linq;
using Albeno.HypercomAsseco;
using Albeno.Tests.Support;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.Asseco
{
    // ECR keeps its port settings and the transaction's state in static fields: the cases run one at a time.
    [CollectionDefinition("Asseco terminal", DisableParallelization = true)]
    public class AssecoCollection : ICollectionFixture<TerminalManagerTests.Terminal> { }

    [Collection("Asseco terminal")]
    public class TerminalManagerTests
    {
        public class Terminal : IDisposable
        {
            public readonly AssecoTerminal StandIn = new AssecoTerminal { DeclineAmount = 13.13m };
            readonly string folder = Path.Combine(Path.GetTempPath(), "asseco-" + Guid.NewGuid().ToString("N"));

            public Terminal()
            {
                Directory.CreateDirectory(folder);
                StandIn.StartSerial(Path.Combine(folder, "COM6"));
                StandIn.StartTcp(Ports.Free());
                // The rest comes from the ecrcfg.xml shipped beside ECR.dll; its port and address name the demo till's.
                ECR.Configuration.portName = Path.Combine(folder, "COM6");
                ECR.Configuration.ipaddress = "127.0.0.1:" + StandIn.Port;
            }

            public void Dispose()
            {
                StandIn.Dispose();
                Directory.Delete(folder, true);
            }
        }

        class Persister : ISequencePersister
        {
            ushort next;
            public ushort Load() { return next; }
            public void Save(ushort sequence) { next = sequence; }
        }

        // As the till's DefaultPosTerminalFactory builds it: lan is the setup's LanCommunication.
        static ITerminalManager Manager(bool lan)
        {
            return new TerminalManagerFactory().Create(new Persister(), lan);
        }

        [Theory, InlineData(false), InlineData(true)]
        public void SaleIsApprovedAndVoidedAndAMarkedAmountIsDeclined(bool lan)
        {
            var manager = Manager(lan);

            var sale = manager.Authorise(12.34m, "0");
            Assert.Equal("02", sale.TransactionFlag);
            Assert.Equal("00", sale.FullResponseCode);
            Assert.Matches("^[0-9]{6}$", sale.TransactionNumber);
            Assert.False(string.IsNullOrEmpty(sale.CardType));

            var voided = manager.Void(sale.TransactionNumber, "0");
            Assert.Equal(sale.TransactionNumber, voided.TransactionNumber);
            Assert.Equal(sale.AuthorizationCode, voided.AuthorizationCode);

            var declined = Assert.Throws<PosTerminalException>(() => manager.Authorise(13.13m, "0"));
            Assert.Contains("PosError", declined.Message);
        }

        [Theory, InlineData(false), InlineData(true)]
        public void CloseDayGivesEachIssuersTotalsAndOpensTheNextBatch(bool lan)
        {
            var manager = Manager(lan);
            manager.CloseDay("0");
            var first = manager.Authorise(10m, "0");
            var second = manager.Authorise(2.5m, "0");
            manager.Void(manager.Authorise(1m, "0").TransactionNumber, "0");

            var close = manager.CloseDay("0");

            var totals = close.TOTALV3s.ToDictionary(t => t.AcquirerName.Trim());
            Assert.Equal("000000001000", totals[first.CardType].DebitTransactionAmount);
            Assert.Equal("000000000250", totals[second.CardType].DebitTransactionAmount);
            Assert.Equal("0002", totals["TOTAL"].DebitTransactionCount);
            Assert.Equal("000000001250", totals["TOTAL"].DebitTransactionAmount);
            var next = manager.CurrentIssuerTotals("0", false);
            Assert.Equal("0000", next.TOTALV3s.Single(t => t.AcquirerName.Trim() == "TOTAL").DebitTransactionCount);
            Assert.Equal(int.Parse(close.BatchNumber) + 1, int.Parse(next.BatchNumber));
        }

        [Fact]
        public void ASettingLeftOutOfTheXmlFileKeepsItsDefault()
        {
            // The shipped ecrcfg.xml less its WaitForAckTimeout, read as Configuration's static constructor reads it.
            string file = Path.Combine(Path.GetTempPath(), "ecrcfg-" + Guid.NewGuid().ToString("N") + ".xml");
            var xml = System.Xml.Linq.XDocument.Load(Path.Combine(Path.GetDirectoryName(typeof(ECR.Configuration).Assembly.Location), "ecrcfg.xml"));
            xml.Descendants("WaitForAckTimeout").Single().Remove();
            xml.Save(file);
            string port = ECR.Configuration.portName, address = ECR.Configuration.ipaddress;
            try
            {
                var read = typeof(ECR.Configuration).GetMethod("readXmlConfiguration", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                Assert.True((bool)read.Invoke(null, new object[] { file }));
                Assert.Equal(3000, ECR.Configuration.waitForAckTimeout);
                Assert.Equal(90000, ECR.Configuration.functionTimeout);
            }
            finally
            {
                ECR.Configuration.portName = port;
                ECR.Configuration.ipaddress = address;
                File.Delete(file);
            }
        }
    }
}
