/*
 * Connects the terminal and turns any exception from Connect into an Errors value. That value
 * carries a user message that asks the user to check the terminal's power and port, and says the
 * till will keep working. A null result means the connection succeeded.
 */
using System;

namespace Albeno.Pos.Devices
{
    class PosTerminalConnectionOffLine : IPosTerminalConnectionOffLine
    {
        private IPosTerminal posTerminal;
        internal PosTerminalConnectionOffLine(IPosTerminal posTerminal)
        {
            this.posTerminal = posTerminal;
        }

        public Errors Connect()
        {
            try
            {
                posTerminal.Connect();
                return null;
            }
            catch
            {
                return new Errors("Greška prilikom povezivanja na pos terminal." + Environment.NewLine +
                                    Environment.NewLine +
                                    "Proverite da li je pos terminal uključen i da li je podešen za rad na odgovarajućem portu." + Environment.NewLine +
                                    Environment.NewLine +
                                    "Kasa će nastaviti sa radom.");
            }
        }
    }
}
