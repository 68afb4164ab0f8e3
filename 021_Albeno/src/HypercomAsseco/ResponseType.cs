/*
 * Outcome of a terminal call as mapped from the communicator's status; Success is 0 and the rest
 * follow in order 1–9.
 */
namespace Albeno.HypercomAsseco
{
    public enum ResponseType
    {
        Success = 0,
        SerialPortUnavailable,
        TerminalUnresponsive,
        TimeOut,
        InvalidInput,
        MissingConfiguration,
        InvalidProductKey,
        PosError,
        InvalidCard,
        TransactionCanceled
    }
}
