/*
 * Picks how a draft's items are reordered before printing and applies that order. Reorder reads
 * the reorder type from the fiscal device. It uses the voided-first sorter only for an Fp150 set
 * to VoidedItemsOnTop; every other case gets the sorter that leaves the items as they are.
 */
using System.Collections.Generic;
using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    #region Sorter Factory
    internal class DraftItemSorterFactory
    {
        public static void Reorder(DraftItemCollection draftItems, IFiscal fiscal)
        {
            IDraftItemSorter iOrder = new ReorderDraftItemNone();
            DraftItemCollectionReorderType reorderType;
            // If fiscal is not a FiscalBase, or reading the property throws, the catch treats the
            // device as wanting no reordering.
            try
            {
                reorderType = ((FiscalBase)fiscal).GetDraftItemCollectionReorderType;
            }
            catch
            {
                reorderType = DraftItemCollectionReorderType.None;
            }

            if (fiscal is Fp150 && reorderType == DraftItemCollectionReorderType.VoidedItemsOnTop)
            {
                iOrder = new ReorderDraftItemVoidedAtFirstPosition();
            }

            iOrder.ReorderDraftItem(draftItems);
        }
    }
    #endregion

    #region Implementation of Sorters
    internal class ReorderDraftItemVoidedAtFirstPosition : IDraftItemSorter
    {
        public void ReorderDraftItem(DraftItemCollection draftItems)
        {
            Logger.Log.Debug("Reordering voided DraftItem to be first in list.");

            // The items are gathered into a separate list first so the collection is not changed
            // while it is enumerated. Each one is then removed and added back in its original
            // relative order, which leaves the items not gathered ahead of them.
            var notVoidedTradeItems = GetNotVoidedTradeItems(draftItems);
            foreach (var rn in notVoidedTradeItems)
            {
                draftItems.Remove(rn);
                draftItems.Add(rn);
            }
        }

        private IList<DraftItem> GetNotVoidedTradeItems(DraftItemCollection items)
        {
            var retVal = new List<DraftItem>();
            foreach (var item in items)
            {
                if (item.DateUser.Year < 2000)
                {
                    retVal.Add(item);
                }
            }
            return retVal;
        }
    }

    internal class ReorderDraftItemNone : IDraftItemSorter
    {
        public void ReorderDraftItem(DraftItemCollection draftItems)
        {
        }
    }
    #endregion
}
