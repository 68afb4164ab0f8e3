/*
 * Mutable holder for EFT settings that a reader fills from configuration entries. Each property
 * wraps its field, so unset values keep their defaults.
 */
namespace Albeno.Pos.Configuration
{
    internal class EftConfiguration : IEftConfiguration
    {
        private string name;
        private int port;
        private bool installmentsCapability;
        /// <summary>
        /// Starts as "1" instead of null, so the property returns "1" until a print-flag value is
        /// assigned.
        /// </summary>
        private string printFlag = "1";
        private int loginRepeat;
        private int transactionTimeout;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public int Port
        {
            get { return this.port; }
            set { this.port = value; }
        }

        public bool InstallmentsCapability
        {
            get { return this.installmentsCapability; }
            set { this.installmentsCapability = value; }
        }

        public int LoginRepeat
        {
            get { return this.loginRepeat; }
            set { this.loginRepeat = value; }
        }

        public int TransactionTimeout
        {
            get { return this.transactionTimeout; }
            set { this.transactionTimeout = value; }
        }

        public string PrintFlag
        {
            get { return this.printFlag; }
            set { this.printFlag = value; }
        }

        /// <summary>
        /// Auto-property without an explicit field, defaulting to false like the other flag.
        /// </summary>
        public bool LanCommunication { get; set; }
    }
}
