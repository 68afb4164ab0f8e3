/*
 * Does nothing when printing is requested: Print ignores both arguments and returns true without
 * building or printing any slip.
 */
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    class NonFiscalSlipNone : IPosTerminalNonFiscalPrintManager
    {
        public bool Print(INonFiscalPrintManager printerSlip, int brojSlipova)
        {

            return true;
        }
    }
}
