/*
 * Quantity check that asks for confirmation. If checking is requested and the count is fractional,
 * it shows a Permit dialog and returns the user's answer; otherwise it returns true.
 */
using System.Windows.Forms;

namespace Albeno.Pos.SCO
{
    internal class QuantityControlerDialog : IQuantityControler
    {
        private IWin32Window owner;
        internal QuantityControlerDialog(IWin32Window owner)
        {
            this.owner = owner;
        }

        public bool Controler(bool checkCount, string item, decimal count)
        {
            // (int)count truncates, so 2.5 differs from 2 and opens the dialog. A count outside
            // the int range makes the cast throw OverflowException.
            if (checkCount && (int)count != count)
            {
                if (!Pos.UI.Forms.Permit.Show(
                    this.owner,
                    string.Format("{0}\n\n{1}: {2}",
                    item,
                    Pos.UI.Strings.List[827],
                    count.ToString("N3", Formats.Digits.LocalFull)), Pos.UI.Strings.List[828] + "\n" + Pos.UI.Strings.List[829]))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
