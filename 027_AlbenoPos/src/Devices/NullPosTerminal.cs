namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Represents no pos terminal.
    /// </summary>
    internal class NullPosTerminal : IPosTerminal
    {
        #region IPosTerminal Members

        /// <summary>
        /// Connect and Disconnect do nothing, so code can run the same way when no card terminal is
        /// present.
        /// </summary>
        public void Connect() { }

        public void Disconnect() { }

        /// <summary>
        /// Gets a value indicating whether pos terminal supports installments or not.
        /// </summary>
        public bool InstallmentsCapability
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets printer flag.
        /// </summary>
        public string PrinterFlag
        {
            get
            {
                // This constant is returned whether or not any printing is possible.
                return "1";
            }
        }

        /// <summary>
        /// Gets a value indicating the transaction timeout.
        /// </summary>
        public int TransactionTimeout
        {
            get
            {
                // Zero is returned because there is no terminal transaction to wait for.
                return 0;
            }
        }

        /// <summary>
        /// Sets the number of login repeat in case of error.
        /// </summary>
        public int LoginRepeat
        {
            set
            {
            }
        }

        /// <summary>
        /// Executes login.
        /// </summary>
        /// <param name="cashierId">cashier identifier</param>
        /// <param name="password">password</param>
        public void Login(string cashierId, string password)
        {
            // Login always throws, so callers must handle PosTerminalException when no terminal is
            // configured.
            throw new PosTerminalException();
        }

        /// <summary>
        /// Executes logout
        /// </summary>
        public void Logout()
        {
        }

        /// <summary>
        /// Executes summary report printing.
        /// </summary>
        /// <returns>Authorization reponse.</returns>
        public AuthorizationReponse CurrentTotals()
        {
            // Every terminal operation returns null, so callers must treat null as "no response"
            // instead of reading fields from it.
            return null;
        }

        public AuthorizationReponse CurrentIssuerTotals()
        {
            return null;
        }

        /// <summary>
        /// Executes day closure.
        /// </summary>
        /// <returns>Authorization reponse.</returns>
        public AuthorizationReponse CloseDay()
        {
            return null;
        }
        /// <summary>
        /// Executes authorization.
        /// </summary>
        /// <param name="amount">amount to be authorized</param>
        /// <returns>response</returns>
        public AuthorizationReponse Authorize(decimal amount)
        {
            return null;
        }

        /// <summary>
        /// Executes authorization.
        /// </summary>
        /// <param name="amount">amount to be authorized</param>
        public AuthorizationReponse Authorize(decimal amount, int installments)
        {
            return null;
        }

        public AuthorizationReponse VoidLast(PosTerminalVoidLastParameters voidLastParameters)
        {
            return null;
        }

        /// <summary>
        /// Executes authorization.
        /// </summary>
        /// <param name="pan">pan</param>
        /// <param name="expiry">expiry</param>
        /// <param name="amount">amount</param>
        /// <returns>response</returns>
        public AuthorizationReponse Activate(string pan, string expiry, decimal amount)
        {
            return null;
        }

        public AuthorizationReponse CashBack(decimal amount, decimal amount2)
        {
            return null;
        }

        public AuthorizationReponse LastTransactionData(ushort sequenceNumber)
        {
            return null;
        }

        /// <summary>
        /// This event is never raised.
        /// </summary>
        public event OnDisplayMessageHandler OnDisplayMessage;

        public string DisplayMessageStartProcessing()
        {
            // Returns an empty string because there is no message to display.
            return string.Empty;
        }

        #endregion
    }
}
