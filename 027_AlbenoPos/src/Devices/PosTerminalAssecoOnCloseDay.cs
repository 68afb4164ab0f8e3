/*
 * Closes the card-terminal day in three steps: read the current issuer totals, wait, then send the
 * close-of-day command. It then prints a non-fiscal slip that combines the close response with the
 * totals read before closing. SkipDocument checks the fiscal device state and closes any open
 * non-fiscal receipt.
 */
using System.Windows.Forms;
using System.Threading;

using Albeno.Pos.Configuration;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    internal class PosTerminalAssecoOnCloseDay : IPosTerminalOnCloseDay
    {
        private readonly IPosTerminal posTerminal;
        private IWin32Window owner;
        private IFiscal fiscal;
        private Host host;

        private int threadSleepms = 1000;

        internal PosTerminalAssecoOnCloseDay(IPosTerminal posTerminal,
            IEftConfiguration eftConfiguration,
            IWin32Window owner, IFiscal fiscal, Host host)
        {
            this.posTerminal = posTerminal;
            // Port is reused as the pause in milliseconds, with a floor of 1000: Port 2000 gives
            // 2000 ms, and Port 500 gives 1000 ms.
            this.threadSleepms = (eftConfiguration.Port > 1000) ? eftConfiguration.Port : 1000;
            this.owner = owner;
            this.fiscal = fiscal;
            this.host = host;
        }

        #region per-ex CloseDay

        public void CloseDay()
        {
            AuthorizationReponse response = posTerminal.CurrentIssuerTotals();
            // The pause separates the totals request from the close command sent to the same
            // terminal.
            Thread.Sleep(threadSleepms);
            AuthorizationReponse responseClose = posTerminal.CloseDay();

            IPosTerminalNonFiscalPrintManager printManager = new PosTerminalNonFiscalPrintManagerFactory().Create(posTerminal,
                owner, fiscal, "Platne kartice - kraj dana");

            // The slip pairs the close response with the TotalV3 list from the first request,
            // taken before the day was closed.
            INonFiscalPrintManager printNonFiscalCloseDay = new NonFiscalPrintAssecoCloseDay(
                    host, responseClose, response.TotalV3);
            printManager.Print(printNonFiscalCloseDay, 1);
        }

        private void SkipDocument()
        {
            Logger.Log.Info("Skipping document if necessary.");
            FiscalTransactionState state = new FiscalTransactionState();
            // The state object is filled first; HasDocument is read afterwards to decide whether
            // to close the non-fiscal receipt.
            fiscal.GetFiscalTransactionState(state);
            if (fiscal.HasDocument)
            {
                Logger.Log.Debug("Opened document has been found. Skipping document.");
                fiscal.CloseNonFiscalReceipt();
            }
        }

        #endregion
    }
}
