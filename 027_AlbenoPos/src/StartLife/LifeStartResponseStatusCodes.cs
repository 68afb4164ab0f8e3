namespace Albeno.Pos.StartLife
{
    /// <summary>
    /// Response status codes: 0 through 6 run in sequence, then SETUP_ERROR is 9 and
    /// UNHANDLED_EXCEPTION is 999.
    /// </summary>
    public enum LifeStartResponseStatusCodes
    {
        OK = 0,
        PARTIALLY_APPROVED = 1,
        SYSTEM_ERROR = 2,
        DUPLICATE_TRANSACTION = 3,
        INVALID_DATA_ERROR = 4,
        ACCESS_ERROR = 5,
        OPTIMISTIC_CONCURRENCY = 6,
        SETUP_ERROR=9,
        UNHANDLED_EXCEPTION = 999
    }
}
