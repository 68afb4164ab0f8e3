/*
 * Quantity check that refuses fractional counts outright. If checking is requested and the count
 * is not whole, it shows a message with the item and the count to three decimals and returns
 * false. Whole counts, or calls with checking off, return true.
 */
using System.Windows.Forms;

namespace Albeno.Pos.SCO
{
    internal class QuantityControlerMessage : IQuantityControler
    {
        private IWin32Window owner;
        internal QuantityControlerMessage(IWin32Window owner)
        {
            this.owner = owner;
        }


        public bool Controler(bool checkCount, string item, decimal count)
        {
            if (checkCount && (int)count != count)
            {
                Pos.UI.Forms.Message.Show(
                    this.owner,
                    Pos.UI.Strings.List[0002],
                    string.Format("{0}\n\n{1}: {2}",
                    item,
                    Pos.UI.Strings.List[827],
                    count.ToString("N3", Formats.Digits.LocalFull)),
                    Pos.UI.Strings.List[828] + "\n" + Pos.UI.Strings.List[830]);
                return false;
            }

            return true;
        }
    }
}
