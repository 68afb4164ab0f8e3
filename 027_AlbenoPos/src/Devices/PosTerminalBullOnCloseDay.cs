/*
 * Sends the close-of-day command to the terminal and logs the response to the database through the
 * host. Nothing is printed here.
 */
using System;

using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    internal class PosTerminalBullOnCloseDay : IPosTerminalOnCloseDay
    {
        private readonly IPosTerminal posTerminal;
        private readonly Host host;

        internal PosTerminalBullOnCloseDay(IPosTerminal posTerminal, Host host)
        {
            this.posTerminal = posTerminal;
            this.host = host;
        }
        
        #region per-ex

        public void CloseDay()
        {
            AuthorizationReponse response = posTerminal.CloseDay();
            Errors errors = host.EftCloseDayLog(response);
            // A non-null Errors result means logging failed, and it becomes a PosExceptionSql
            // carrying the error message.
            if (errors != null)
            {
                throw new PosExceptionSql(
                    "Greška prilikom logovanja kraja dana u bazu." + Environment.NewLine + errors.Message);
            }
        }

        #endregion
    }
}
