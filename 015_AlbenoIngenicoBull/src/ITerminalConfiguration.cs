namespace Albeno.IngenicoBull
{
    /// <summary>
    /// ITerminalConfiguration interface desribes a configuration definition
    /// that will be used when creating ITerminalManager instances.
    /// </summary>
    public interface ITerminalConfiguration
    {
        /// <summary>
        /// Port on which the terminal looks for the actively listening TCP
        /// socket communication initiated by the external system.
        /// </summary>
        int Port { get; set; }

        /// <summary>
        /// Defines how many times the Login command should be repeated.
        /// </summary>
        int LoginRepeat { get; set; }

        /// <summary>
        /// Defines timeout in seconds for performing authorization operation.
        /// </summary>
        int AuthorizationTimeout { get; set; }

        /// <summary>
        /// Determines whether bank's recipient is printed by the terminal or
        /// the external application.
        /// </summary>
        bool RecipientPrintedByTerminal { get; set; }

        /// <summary>
        /// Provides currency exponent / scale.
        /// </summary>
        int AmountExponent { get; set; }

        /// <summary>
        /// Provides ISO 4217 numeric.
        /// </summary>
        uint AmountCurrency { get; set; }
    }
}
