using System;

namespace ECR_API.Message
{

    /// <summary>
    /// Result of a cancellation request. Only 0 and 1 are defined; any other value cast into this
    /// type keeps its number but has no name.
    /// </summary>
    public enum TransactionStatusField : UInt16
    {
    /// <summary>
    ///  0 – successfully cancelled       
    /// </summary>
    SuccessfulyCanceled = 0,
    /// <summary>
    ///  1 – already executed transaction
    /// </summary>
    AlreadyExecuted = 1
    }
}
