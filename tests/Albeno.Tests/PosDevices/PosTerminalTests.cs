using System;
using System.IO;
using System.Xml.Linq;
using Albeno.Pos.Devices;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.PosDevices
{
    /// <summary>
    /// The till's card-terminal drivers (027 IPosTerminal) against the terminal stand-ins. DefaultPosTerminalFactory
    /// builds the Asseco driver too, which calls members 021 does not have, so it stays out of the build:
    /// each terminal is built here as the factory builds it.
    /// </summary>
    public class PosTerminalTests
    {
        [Fact]
        public void BankSoftSaleIsApprovedAndVoidedAndADeclineIsRejected()
        {
            using (var device = new BankSoftTerminal(Path.Combine(Directory.GetCurrentDirectory(), "COM29")))
            {
                device.Start();
                var configuration = new PosTerminalConfiguration { Name = "banksoft", Port = 29, LoginRepeat = 1, TransactionTimeout = 10 };
                var terminalConfiguration = new PriteRio.TerminalConfiguration { Port = configuration.Port, LoginRepeat = configuration.LoginRepeat, AuthorizationTimeout = configuration.TransactionTimeout };
                IPosTerminal terminal = new BankSoftEcrApiPosTerminal(configuration,
                    new PriteRio.TerminalManagerFactory().Create(terminalConfiguration, new PriteRio.MemorySequencePersister()));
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
                // The sequence persister keeps its number in the till's settings (the registry without a database).
                Albeno.Pos.Setup.Initialize(null);
                var configuration = new PosTerminalConfiguration { Name = "bull", Port = 81, LoginRepeat = 1, TransactionTimeout = 5 };
                var bullConfiguration = new Albeno.IngenicoBull.TerminalConfiguration { Port = configuration.Port, LoginRepeat = configuration.LoginRepeat, AuthorizationTimeout = configuration.TransactionTimeout, AmountExponent = 2, AmountCurrency = 941 };
                IPosTerminal terminal = new BullEcrApiPosTerminal(configuration, new Albeno.IngenicoBull.TerminalManagerFactory().Create(bullConfiguration, new BullSequencePersister()), null);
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
                    terminal = new DratetiaEcrApiPosTerminal(configuration, new PririDex.TerminalManagerFactory().Create(new PririDex.TerminalConfiguration { AuthorizationTimeout = configuration.TransactionTimeout }));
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
}
