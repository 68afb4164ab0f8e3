/*
 * Holds the settings of a card payment terminal behind IPosTerminalConfiguration: name, port,
 * installment support, login retry count, transaction timeout, cashier credentials, a printer
 * target and whether LAN is used. Every member is a plain get/set with no validation, so zero,
 * negative or null values pass through unchanged to whoever reads them.
 */
namespace Albeno.Pos.Devices
{
    internal class PosTerminalConfiguration : IPosTerminalConfiguration
    {
        private string name;
        private int port;
        private bool installmentsCapability;
        private int loginRepeat;
        private int transactionTimeout;
        private string cashierId;
        private string cashierPassword;
        private string printToPrinter;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public int Port
        {
            get { return port; }
            set { port = value; }
        }

        public bool InstallmentsCapability
        {
            get { return installmentsCapability; }
            set { installmentsCapability = value; }
        }

        public int LoginRepeat
        {
            get { return loginRepeat; }
            set { loginRepeat = value; }
        }

        public int TransactionTimeout
        {
            get { return transactionTimeout; }
            set { transactionTimeout = value; }
        }

        public string CashierId
        {
            get { return cashierId; }
            set { cashierId = value; }
        }

        public string CashierPassword
        {
            get { return cashierPassword; }
            set { cashierPassword = value; }
        }

        public string PrintToPrinter
        {
            get { return printToPrinter; }
            set { printToPrinter = value; }
        }

        /// <summary>
        /// Unlike the other members this is an auto-property, and it stays false until a caller
        /// sets it.
        /// </summary>
        public bool LanCommunication { get; set; }
    }
}
