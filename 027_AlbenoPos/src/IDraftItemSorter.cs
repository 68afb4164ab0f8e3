/*
 * Reorders a DraftItemCollection in place, since the method returns nothing and receives only the
 * collection.
 */
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Discounts;

namespace Albeno.Pos
{
    internal interface IDraftItemSorter
    {
        void ReorderDraftItem(DraftItemCollection draftItems);
    }
}
