/*
 * Turns the shopped items of a closed basket into preview rows, one per barcode, for the basket
 * preview dialog. Each item is first converted to unit prices and a signed quantity. Rows with the
 * same barcode are then merged. A null or empty list leaves the preview empty.
 */
using System.Collections.Generic;
using System.Linq;
using FraudManagementHelperUtil;

namespace Albeno.Pos.LoyaltyWeb {
    
    internal class ItemPreviewMSkenFraud : IItemPreviewManager {
        IList<ItemPreview> itemsPreview = new List<ItemPreview>();        

        internal ItemPreviewMSkenFraud(IList<FraudManagementHelper.MBSItem> list) {
            if (list == null || list.Count == 0) {
                return;
            }
            this.ManageFraudManagementList(list);
		}

        private void ManageFraudManagementList(IList<FraudManagementHelper.MBSItem> list) {

            IList<ItemPreview> itemsPreviewTmp = new List<ItemPreview>();

            foreach (FraudManagementHelper.MBSItem item in list) {
                // Prices are divided by the absolute quantity and by 100, so each item needs a
                // nonzero quantity. For example, priceBruto 25000 with quantity 2 gives an
                // original unit price of 125. The quantity's sign follows the sign of priceBruto.
                itemsPreviewTmp.Add(new ItemPreview() {
                    BarCode = item.scanCode,
                    Name = item.name,
                    OriginalPrice = item.priceBruto / System.Math.Abs(item.quantity) / (decimal)100,
                    Price = item.priceNeto / System.Math.Abs(item.quantity) / (decimal)100,
                    Quantity = (item.priceBruto > 0 ? 1 : -1) * System.Math.Abs(item.quantity)
                });
            }

            // Each merged row takes its name and prices from the first item with that barcode and
            // sums the quantities, so quantities 2 and -1 merge into 1.
            this.itemsPreview = itemsPreviewTmp
                .GroupBy(l => l.BarCode)
                .Select(cl => new ItemPreview {
                    Name = cl.First().Name,
                    OriginalPrice = cl.First().OriginalPrice,
                    Price = cl.First().Price,
                    BarCode = cl.First().BarCode,
                    Quantity = cl.Sum(c => c.Quantity)
                })
                .ToList();
        }

        public IList<ItemPreview> ItemsPreview {
            get {
                return this.itemsPreview;
            }
        }
    }
}
