namespace ProfitAppAPIv2
{
  /// <summary>
  /// Null means not completed, Repeat means authenticate again, and Stop means the request was
  /// refused or failed. A transaction ends Success (Completed for a payment), ErrorService when the
  /// service refused it, Timeout or Error; the other members are set and tested by the till.
  /// </summary>
  public enum ProfitAppStatusType
    {
        Null,
        Success,
        Repeat,
        Stop,
        Timeout,
        ResponseException,
        Completed,
        ErrorService,
        Error,
        Declined,
        Insufficient,
        NoConnection,
        Unregistered,
        EmptyStatus,
        None,
        TechnikalError,
        TransactionError,
        EXPIRED,
        PARTIALLY_PAID,
        UNDEFINED,
        HTTPException,
        TimeOutException
    }
}
