/*
 * Result codes. After OK = 0 the members count up by one, so OPTIMISTIC_CONCURRENCY is 6 and the
 * values 7 and 8 have no name.
 */
namespace Albeno.StartLife.Enums
{
    public enum LifeStartResponseCodes : int
    {
        OK = 0,

        PARTIALLY_APPROVED,

        SYSTEM_ERROR,

        DUPLICATE_TRANSACTION,

        INVALID_DATA_ERROR,

        ACCESS_ERROR,

        OPTIMISTIC_CONCURRENCY,

        SETUP_ERROR = 9,

        UNHANDLED_EXCEPTION = 999
    }
}
