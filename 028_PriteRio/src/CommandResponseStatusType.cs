/*
 * Outcomes of a terminal exchange; Success is 0 and is therefore also the default value.
 */
namespace PriteRio
{
    internal enum CommandResponseStatusType
    {
        Success = 0,
        Rejected,
        Timeout

    }
}
