/*
 * Connects the terminal and reports success as a null Errors; any exception from Connect reaches
 * the caller.
 */
namespace Albeno.Pos.Devices
{
    class PosTerminalConnection: IPosTerminalConnectionOffLine
    {
        private IPosTerminal posTerminal;
        internal PosTerminalConnection(IPosTerminal posTerminal)
        {
            this.posTerminal = posTerminal;
        }

        public Errors Connect()
        {
            posTerminal.Connect();
            return null;
        }
    }
}
