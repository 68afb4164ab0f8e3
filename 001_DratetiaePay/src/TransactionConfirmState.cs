using System.Linq;

namespace Dratetia.ePay
{
    /// <summary>
    /// Transaction confirmation states.
    /// </summary>
    public enum TransactionConfirmState
    {
        /// <summary>
        /// Unknown/not set.
        /// </summary>
        /// <remarks>This defines the state before the transaction is committed.</remarks>
        Unknown = -1,
        /// <summary>
        /// Waiting for Confirm.
        /// </summary>
        WaitingConfirm = 0,
        /// <summary>
        /// Transaction is confirmed.
        /// </summary>
        /// <remarks>Waiting for completion (ie. a call to PrintReceipt()).</remarks>
        Confirmed = 1,
        /// <summary>
        /// Transaction from the Point of Sales was rejected by user.
        /// </summary>
        /// <remarks>Waiting for completion (ie. a call to PrintReceipt()).</remarks>
        Rejected = 2,
        /// <summary>
        /// Waiting for Completion.
        /// </summary>
        WaitingCompletion = 3
    }
}
