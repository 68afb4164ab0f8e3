namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Defines possible authorization request payment types for when invoking
    /// ITerminalManager.Authorize method.
    /// </summary>
    internal enum AuthorizationType
    {
        /// <summary>
        /// Authorize transaction and capture funds.
        /// </summary>
        Sale = 0,

        /// <summary>
        /// Voids last transaction.
        /// </summary>
        /// <remarks>
        /// On some versions of the terminal application this request type can
        /// fail unless card is recognized by terminal first. Such card
        /// recognition process is equal to "Sale" or "VoidLast"
        /// authorization request with amount equal to minimum amount
        /// configured in the terminal application.
        /// </remarks>
        VoidLast = 1,

        /// <summary>
        /// Payment card replenishment.
        /// </summary>
        Replenishment = 2,

        /// <summary>
        /// Payment card activation.
        /// </summary>
        Activate = 3,

        /// <summary>
        /// Sale with cash back.
        /// </summary>
        CashBack = 4,

        /// <summary>
        /// Last card transaction data status.
        /// </summary>
        RetrievalTransactionData = 5
    }
}
