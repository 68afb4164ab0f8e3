/*
 * Settings handed to ITerminalManagerFactory.Create; all are read-write: three integers and one
 * flag.
 */
namespace PriteRio
{
    public interface ITerminalConfiguration
    {
        int Port { get; set; }
        int LoginRepeat { get; set; }
        int AuthorizationTimeout { get; set; }
        bool RecipientPrintedByTerminal { get; set; }
    }
}
