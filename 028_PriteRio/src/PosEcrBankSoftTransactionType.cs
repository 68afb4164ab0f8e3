namespace PriteRio
{
    /// <summary>
    /// Numeric values are the codes the terminal protocol uses, so they are not sequential and must
    /// not be renumbered; InstallmentRefund (15) sits out of order among larger codes.
    /// </summary>
    public enum PosEcrBankSoftTransactionType
    {
        /// <summary>
        /// Empty transaction type
        /// </summary>
        None = 0,

        /// <summary>
        /// Ingenico BankSoft sales type
        /// </summary>
        Sales = 1,

        /// <summary>
        /// Ingenico BankSoft refund type
        /// </summary>
        Refund = 4,

        /// <summary>
        /// Ingenico BankSoft void transaction type
        /// </summary>
        Void = 6,

        /// <summary>
        /// Ingenico BankSoft installmen type
        /// </summary>
        InstallmentSale = 20,

        /// <summary>
        /// Ingenico BankSoft bonus sales type
        /// </summary>
        BonusSale = 23,

        /// <summary>
        /// Ingenico BankSoft installment refund type
        /// </summary>
        InstallmentRefund = 15,

        /// <summary>
        /// Ingenico BankSoft another sales type
        /// </summary>
        CashOther = 30,

        /// <summary>
        /// Ingenico BankSoft close day type
        /// </summary>
        EndOfDay = 91
    }
}
