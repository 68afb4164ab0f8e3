/*
 * Print manager with no output: PrintSlip returns null for every slip number, so callers get no
 * lines.
 */
using System.Collections.Specialized;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    internal class NonFiscalPrintNullCloseDay : INonFiscalPrintManager
    {
        public StringCollection PrintSlip(int brojSlipa)
        {
            return (StringCollection)null;
        }
    }
}
