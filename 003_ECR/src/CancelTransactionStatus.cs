namespace ECR
{
    /// <summary>
    /// Values of EcrConnectorV3.CancelTransactionFlag: EcrPort.CancelTransaction sets 1 to ask for
    /// a cancel, and the read loop sets 9 once it has stopped waiting and the cancel frame is due.
    /// </summary>
    internal enum CancelTransactionStatus
    {
        Cancelling = 1,
        Completed = 9
    }
}
