/*
 * Transaction flag codes from a terminal reply; 3 is undefined, and 5–8 follow Refused in order.
 */
namespace Albeno.HypercomAsseco
{
    enum TransactionFlagType
    {
        RequestFormatError = 0,
        AcceptedWithoutAuthorisationCode,
        AcceptedWithAuthorisationCode,
        Refused = 4,
        TerminalID,
        CommunicationError,
        SleepMode,
        InvalidCard
    };
}
