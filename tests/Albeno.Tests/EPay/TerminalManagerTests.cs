using System;
using System.IO;
using System.Xml.Linq;
using PririDex;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.EPay
{
    [CollectionDefinition("EPay", DisableParallelization = true)]
    public class EPayCollection
    {
    }

    /// <summary>
    /// Drives 004's ITerminalManager as the till does (factory, Connect, Authorise, Void, CopyLast)
    /// against the ePay terminal stand-in. The shipped DratetiaConfig.xml is read with the stand-in's
    /// port, from a folder made the working directory while the factory reads it.
    /// </summary>
    [Collection("EPay")]
    public class TerminalManagerTests
    {
        private static ITerminalManager CreateManager(int port)
        {
            var config = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DratetiaConfig.xml"));
            config.Root.Element("LAN").Element("Port").Value = port.ToString();
            var dir = Path.Combine(Path.GetTempPath(), "epay-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            config.Save(Path.Combine(dir, "DratetiaConfig.xml"));
            var previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(dir);
            try
            {
                return new TerminalManagerFactory().Create(new TerminalConfiguration { AuthorizationTimeout = 20 });
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SaleIsApprovedThenVoidedAndTheVoidIsTheLastCopy()
        {
            using (var terminal = new EPayTerminal(0))
            {
                var manager = CreateManager(terminal.Port);
                manager.Connect();
                Assert.False(manager.CheckState().HasErrorOccured);

                var sale = manager.Authorise(12.50m);
                Assert.Equal(CommandResponseStatusType.Success, sale.ResponseStatusType);
                Assert.Equal(TransactionType.Sale, sale.TransactionType);
                Assert.Equal(1250, sale.AuthorizedAmount);

                var voided = manager.Void(sale.InvoiceNumber, 12.50m);
                Assert.Equal(CommandResponseStatusType.Success, voided.ResponseStatusType);
                Assert.Equal(TransactionType.Void, voided.TransactionType);
                Assert.NotEqual(sale.InvoiceNumber, voided.InvoiceNumber);

                var copy = manager.CopyLast();
                Assert.Equal(voided.InvoiceNumber, copy.InvoiceNumber);
                Assert.Equal(TransactionType.Void, copy.TransactionType);
                Assert.True(copy.NeedValidation);
                manager.Disconnect();
            }
        }

        [Fact]
        public void DeclinedSaleAndRefusedConnectionRaiseWhatTheTillCatches()
        {
            int port;
            using (var terminal = new EPayTerminal(0) { DeclinedAmount = 999 })
            {
                port = terminal.Port;
                var manager = CreateManager(port);
                manager.Connect();
                Assert.Throws<ErrorResponseException>(() => manager.Authorise(9.99m));
                manager.Disconnect();
            }

            Assert.Throws<DratetiaException>(() => CreateManager(port).Connect());
        }
    }
}
