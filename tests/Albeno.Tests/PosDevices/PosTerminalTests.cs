using System;
using System.IO;
using Albeno.Pos.Devices;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.PosDevices
{
    /// <summary>
    /// The till's card-terminal drivers (027 IPosTerminal) against the terminal stand-ins. DefaultPosTerminalFactory
    /// needs Hosts.Host, which is not in the build yet, so each terminal is built as the factory builds it.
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
    }
}
