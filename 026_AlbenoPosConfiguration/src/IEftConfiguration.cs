namespace Albeno.Pos.Configuration
{
    /// <summary>
    /// EFT configuration.
    /// </summary>
    public interface IEftConfiguration
    {
        /// <summary>
        /// Gets or sets EFT name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets or sets EFT port.
        /// </summary>
        int Port { get; set; }

        /// <summary>
        /// Gets or sets EFT installments capability.
        /// </summary>
        bool InstallmentsCapability { get; set; }

        /// <summary>
        /// Gets or sets EFT login repeat.
        /// </summary>
        int LoginRepeat { get; set; }

        /// <summary>
        /// Gets or sets EFT transaction timeout.
        /// </summary>
        int TransactionTimeout { get; set; }

        /// <summary>
        /// Gets or sets EFT print flag.
        /// </summary>
        string PrintFlag { get; set; }

        /// <summary>
        /// Gets or sets EFT lan communication.
        /// </summary>
        bool LanCommunication { get; set; }
    }
}
