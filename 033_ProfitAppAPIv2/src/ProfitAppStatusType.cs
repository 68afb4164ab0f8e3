namespace ProfitAppAPIv2
{
  /// <summary>
  /// Null means not completed, Repeat means authenticate again, and Stop means the request was
  /// refused or failed.
  /// </summary>
  public enum ProfitAppStatusType
    {
        Null,
        Ok,
        Repeat,
        Stop,
        Timeout,
        ResponseException
    }
}
