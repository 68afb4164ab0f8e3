/*
 * Holds the arguments for voiding the last terminal transaction in one of two shapes. Each
 * constructor fills only its own pair and leaves the other pair at its default of 0, 0m or null.
 */
namespace Albeno.Pos.Devices
{
    class PosTerminalVoidLastParameters
    {
        private int invoiceNo;
        private decimal authorizedAmount;
        private string authorizationCode;
        private string transactionNumber;

        /// <summary>
        /// Code-and-number form: InvoiceNo and AuthorizedAmount read as 0.
        /// </summary>
        internal PosTerminalVoidLastParameters(string authorizationCode, string transactionNumber)
        {
            this.authorizationCode = authorizationCode;
            this.transactionNumber = transactionNumber;
        }

        /// <summary>
        /// Invoice-and-amount form: AuthorizationCode and TransactionNumber read as null.
        /// </summary>
        internal PosTerminalVoidLastParameters(int invoiceNo, decimal authorizedAmount)
        {
            this.invoiceNo = invoiceNo;
            this.authorizedAmount = authorizedAmount;
        }

        internal int InvoiceNo { get { return this.invoiceNo; } }
        internal decimal AuthorizedAmount { get { return this.authorizedAmount; } }
        internal string AuthorizationCode { get { return this.authorizationCode; } }
        internal string TransactionNumber { get { return this.transactionNumber; } }
    }
}
