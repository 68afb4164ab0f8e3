using System;
using System.IO;
using System.Xml.Linq;
using Albeno.Pos;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Tests.Asseco;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.PosDevices
{
    /// <summary>
    /// The till's card-terminal drivers (027 IPosTerminal) against the terminal stand-ins, each built by
    /// DefaultPosTerminalFactory from the setup's eft name as the till builds it.
    /// </summary>
    public class PosTerminalTests
    {
        public PosTerminalTests()
        {
            // The sequence persisters keep their number in the till's settings (the registry without a database).
            Setup.Initialize(null);
        }

        internal static IPosTerminal Create(PosTerminalConfiguration configuration, Host host = null)
        {
            return new DefaultPosTerminalFactory().Create(configuration, host);
        }

        [Fact]
        public void BankSoftSaleIsApprovedAndVoidedAndADeclineIsRejected()
        {
            using (var device = new BankSoftTerminal(Path.Combine(Directory.GetCurrentDirectory(), "COM29")))
            {
                device.Start();
                var configuration = new PosTerminalConfiguration { Name = "banksoft", Port = 29, LoginRepeat = 1, TransactionTimeout = 10 };
                IPosTerminal terminal = Create(configuration);
                terminal.Connect();
                try
                {
                    AuthorizationReponse sale = terminal.Authorize(12.34m);
                    Assert.Equal("00", sale.TransactionFlag);
                    Assert.Equal(ECRProtocolType.BankSoft, sale.ECRProtocolType);
                    Assert.NotEmpty(sale.AuthorizationCode);

                    AuthorizationReponse voided = terminal.VoidLast(new PosTerminalVoidLastParameters(sale.AuthorizationCode, sale.TransactionNumber));
                    Assert.Equal("00", voided.TransactionFlag);
                    Assert.Equal(sale.AuthorizationCode, voided.AuthorizationCode);

                    device.DeclineAmount = 13.13m;
                    Assert.Throws<PosTerminalTransactionRejectedException>(() => terminal.Authorize(13.13m));
                }
                finally
                {
                    terminal.Disconnect();
                }
            }
        }

        [Fact]
        public void BullSaleIsApprovedAndVoided()
        {
            using (var pad = new BullPinPad("COM81"))
            {
                // The factory takes the currency from the host's static items.
                var host = new Host(new Albeno.Pos.Configuration.PosConfigurationManagerFactory().Create().Create(), null, null, null, null, null);
                host.StaticItems.Add(StaticItemType.AmountCurrencyCode, new StaticItem(StaticItemType.AmountCurrencyCode, StaticItemDataType.Integer, "941"));
                IPosTerminal terminal = Create(new PosTerminalConfiguration { Name = "bull", Port = 81, LoginRepeat = 1, TransactionTimeout = 5 }, host);
                terminal.Connect();
                try
                {
                    terminal.Login("7", "1234");
                    AuthorizationReponse sale = terminal.Authorize(12.34m);
                    Assert.Equal("00", sale.TransactionFlag);
                    Assert.Equal(ECRProtocolType.Bull, sale.ECRProtocolType);
                    AuthorizationReponse voided = terminal.VoidLast(new PosTerminalVoidLastParameters(sale.AuthorizationCode, sale.TransactionNumber));
                    Assert.Equal("00", voided.TransactionFlag);
                }
                finally
                {
                    terminal.Disconnect();
                }
            }
        }

        [Fact]
        public void DratetiaSaleIsApprovedAndVoided()
        {
            using (var device = new EPayTerminal(0))
            {
                // 004 reads DratetiaConfig.xml from the working directory when the factory creates the manager.
                var config = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DratetiaConfig.xml"));
                config.Root.Element("LAN").Element("Port").Value = device.Port.ToString();
                string previous = Directory.GetCurrentDirectory(), dir = Path.Combine(Path.GetTempPath(), "dratetia-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                config.Save(Path.Combine(dir, "DratetiaConfig.xml"));
                var configuration = new PosTerminalConfiguration { Name = "dratetia", TransactionTimeout = 20 };
                Directory.SetCurrentDirectory(dir);
                IPosTerminal terminal;
                try
                {
                    terminal = Create(configuration);
                }
                finally
                {
                    Directory.SetCurrentDirectory(previous);
                    Directory.Delete(dir, true);
                }
                terminal.Connect();
                try
                {
                    AuthorizationReponse sale = terminal.Authorize(12.50m);
                    Assert.Equal("00", sale.TransactionFlag);
                    AuthorizationReponse voided = terminal.VoidLast(new PosTerminalVoidLastParameters(int.Parse(sale.TransactionNumber), 12.50m));
                    Assert.Equal("00", voided.TransactionFlag);
                }
                finally
                {
                    terminal.Disconnect();
                }
            }
        }
    }

    /// <summary>The Asseco stand-in and ECR's static port settings are the Asseco tests' fixture.</summary>
    [Collection("Asseco terminal")]
    public class AssecoPosTerminalTests
    {
        public AssecoPosTerminalTests(TerminalManagerTests.Terminal asseco)
        {
            Setup.Initialize(null);
        }

        [Fact]
        public void AssecoSaleIsApprovedAndVoided()
        {
            IPosTerminal terminal = PosTerminalTests.Create(new PosTerminalConfiguration { Name = "asseco", PrintToPrinter = "0", LanCommunication = true });
            AuthorizationReponse sale = terminal.Authorize(12.34m);
            Assert.Equal("02", sale.TransactionFlag);
            Assert.Equal(ECRProtocolType.Asseco, sale.ECRProtocolType);
            Assert.Equal(12.34m, sale.Amount1);
            AuthorizationReponse voided = terminal.VoidLast(new PosTerminalVoidLastParameters(sale.AuthorizationCode, sale.TransactionNumber));
            Assert.Equal(sale.TransactionNumber, voided.TransactionNumber);
        }
    }
}
