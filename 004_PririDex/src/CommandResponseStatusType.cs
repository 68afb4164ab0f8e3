/*
 * Outcome of a terminal command: succeeded, rejected, or timed out.
 */
namespace PririDex
{
    public enum CommandResponseStatusType
    {
        Success,

        Rejected,

        Timeout
    }
}
