/*
 * Stands in when packaging is not charged. AddPackage does nothing, GetCovers returns a new empty
 * list, and the cover search button is reported as enabled.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Albeno.Pos
{
    internal class PackagingNone : IPackaging
    {
        public void AddPackage()
        {
        }

        public bool ButtonSearchCoversEnabled
        {
            get { return true; }
        }

        public IList<UI.Forms.CoverItems> GetCovers(ReceiptItemCollection receiptItems)
        {
            return new List<UI.Forms.CoverItems>();
        }
    }
}
