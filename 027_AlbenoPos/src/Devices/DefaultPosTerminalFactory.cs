/*
 * Picks and builds the terminal driver for a configured terminal name. It copies the shared
 * terminal settings into each vendor library's own configuration and wraps the resulting terminal
 * manager in the matching IPosTerminal adapter. The Bull, Asseco and BankSoft managers also
 * receive their own sequence persister. A name that matches no case produces a NullPosTerminal
 * rather than an exception.
 */
namespace Albeno.Pos.Devices
{
    class DefaultPosTerminalFactory : IPosTerminalFactory
    {
        public IPosTerminal Create(IPosTerminalConfiguration configuration, Hosts.Host host)
        {
            // The match is exact and case-sensitive, so "Bull" falls through to NullPosTerminal.
            switch (configuration.Name)
            {
                case "bull":
                    return CreateBullPosTerminal(configuration, host);
                case "asseco":
                    return CreateAssecoPosTerminal(configuration);
                case "banksoft":
                    return CreateBankSoftPosTerminal(configuration);
                case "dratetia":
                    return DratetiaBankSoftPosTerminal(configuration);
            }
            return new NullPosTerminal();
        }

        /// <summary>
        /// Only the Bull driver needs the host, because the currency code comes from the host's
        /// static items. The exponent of 2 is what BullAuthorizationResponseConverter undoes by
        /// dividing amounts by 100.
        /// </summary>
        static IPosTerminal CreateBullPosTerminal(IPosTerminalConfiguration configuration, Hosts.Host host)
        {
            IngenicoBull.ITerminalConfiguration bullConfiguration = new IngenicoBull.TerminalConfiguration();
            bullConfiguration.Port = configuration.Port;
            bullConfiguration.LoginRepeat = configuration.LoginRepeat;
            bullConfiguration.AuthorizationTimeout = configuration.TransactionTimeout;
            // Receipt printing on the terminal is switched on only when PrintToPrinter is exactly
            // the string "1".
            bullConfiguration.RecipientPrintedByTerminal = configuration.PrintToPrinter == "1";
            bullConfiguration.AmountExponent = 2;
            bullConfiguration.AmountCurrency = (uint)host.StaticItems.GetInteger(Hosts.StaticItemType.AmountCurrencyCode);

            IngenicoBull.ITerminalManagerFactory factory = new IngenicoBull.TerminalManagerFactory();
            return new BullEcrApiPosTerminal(configuration, factory.Create(bullConfiguration, new BullSequencePersister()), host);
        }

        /// <summary>
        /// Asseco receives no port or timeout settings here; only a persister and the
        /// LanCommunication flag are passed.
        /// </summary>
        IPosTerminal CreateAssecoPosTerminal(IPosTerminalConfiguration configuration)
        {
            Albeno.HypercomAsseco.ITerminalManagerFactory factory = new Albeno.HypercomAsseco.TerminalManagerFactory();
            return new AssecoEcrApiPosTerminal(configuration, factory.Create(new AssecoSequencePersister(), configuration.LanCommunication));
        }

        IPosTerminal CreateBankSoftPosTerminal(IPosTerminalConfiguration configuration)
        {
            PriteRio.ITerminalConfiguration terminalConfiguration = new PriteRio.TerminalConfiguration();
            terminalConfiguration.Port = configuration.Port;
            terminalConfiguration.LoginRepeat = configuration.LoginRepeat;
            terminalConfiguration.AuthorizationTimeout = configuration.TransactionTimeout;
            PriteRio.ITerminalManagerFactory factory = new PriteRio.TerminalManagerFactory();
            return new BankSoftEcrApiPosTerminal(configuration, factory.Create(terminalConfiguration, new BankSoftSequencePersister()));
        }

        /// <summary>
        /// Serves the "dratetia" name; only the transaction timeout is carried over, and no
        /// sequence persister is supplied.
        /// </summary>
        IPosTerminal DratetiaBankSoftPosTerminal(IPosTerminalConfiguration configuration)
        {
            PririDex.ITerminalConfiguration terminalConfiguration = new PririDex.TerminalConfiguration();
            terminalConfiguration.AuthorizationTimeout = configuration.TransactionTimeout;
            PririDex.ITerminalManagerFactory factory = new PririDex.TerminalManagerFactory();
            return new DratetiaEcrApiPosTerminal(configuration, factory.Create(terminalConfiguration));
        }
    }
}
