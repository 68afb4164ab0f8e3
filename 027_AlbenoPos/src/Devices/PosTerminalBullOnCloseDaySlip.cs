/*
 * Closes the day on a card terminal, logs the terminal's response through the host and prints a
 * nonfiscal close-day slip. The slip is printed before the logging error is checked, so a failed
 * database log still yields a printed slip, followed by a PosExceptionSql carrying the logging
 * message.
 */
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Devices.ThermalPrinter;
using Albeno.Fiscal;

namespace Albeno.Pos.Devices
{
    class PosTerminalBullOnCloseDaySlip : IPosTerminalOnCloseDay
    {
        readonly IPosTerminal posTerminal;
        IWin32Window owner;
        IFiscal fiscal;
        Host host;

        internal PosTerminalBullOnCloseDaySlip(IPosTerminal posTerminal, IWin32Window owner, IFiscal fiscal, Host host)
        {
            this.posTerminal = posTerminal;
            this.owner = owner;
            this.fiscal = fiscal;
            this.host = host;
        }

        public void CloseDay()
        {
            AuthorizationReponse response = posTerminal.CloseDay();
            Errors err = host.EftCloseDayLog(response);
            IPosTerminalNonFiscalPrintManager printerRectangle = new PosTerminalNonFiscalPrintManagerFactory().Create(posTerminal, owner, fiscal, "Platne kartice - kraj dana");
            INonFiscalPrintManager printer = new NonFiscalPrintBullCloseDay(host, response, GetCurrency(), false);
            printerRectangle.Print(printer, 1);
            if (err != null)
            {
                throw new PosExceptionSql("Greška prilikom logovanja kraja dana u bazu."+System.Environment.NewLine+err.Message);
            }
        }

        /// <summary>
        /// The slip currency follows the fiscal device type: NCR7199 gives EUR and TmSrb gives RSD.
        /// Any other device gives a single space.
        /// </summary>
        string GetCurrency()
        {
            if (fiscal is NCR7199)
            {
                return "EUR"; 
            }else if( fiscal is TmSrb)
            {
                return "RSD";
            }
            return " ";
        }
    }
}
