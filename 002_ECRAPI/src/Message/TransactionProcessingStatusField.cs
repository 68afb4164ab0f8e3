using System;

namespace ECR_API.Message
{
    /// <summary>
    /// Stages of terminal processing, in ascending order from start to printing end; each stage has
    /// a started and an ended value.
    /// </summary>
    public enum TransactionProcessingStatusField : UInt16
    {
    ProcessingStarted = 0,
    ProcessingEnded = 1,
    AuthorizationStarted = 2,
    AuthorizationEnded = 3,
    PrintingStarted = 4,
    PrintingEnded = 5,
    /// <summary>
    /// Names the register's display texts use for the stages above.
    /// </summary>
    AuthorizationInProgress = AuthorizationStarted,
    AuthorizationHasBeenCompleted = AuthorizationEnded,
    TransactionApproved = ProcessingEnded
    }
}
