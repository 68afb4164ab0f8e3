/*
 * Builds discount log entries for a basket item from the DraftItem given to the constructor. If
 * that draft item has its own non-empty DraftItemDiscountLog, the item's list is replaced by
 * entries made from those. Otherwise up to two entries are appended: one for the ordinary discount
 * and one for a forced discount.
 */
using Albeno.Pos.StartLife;
using System.Collections.Generic;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos
{
    class BasketItemDiscountLogDraftItem : IBasketItemDiscountLog
    {
        private DraftItem drItem;

        internal BasketItemDiscountLogDraftItem(DraftItem draftItem)
        {
            drItem = draftItem;
        }

        private void AddDiscountLog(DraftItem draftItem, Basket.Item item)
        {
            // This branch assigns a new list, which drops any entries the item held before, and
            // never reads ForcedReceiptParameters.
            if (draftItem.DraftItemDiscountLog != null && draftItem.DraftItemDiscountLog.Count > 0)
            {
                item.BasketItemDiscountLog = DraftItemDiscount(draftItem.DraftItemDiscountLog);
                return;
            }

            int fkArtikal = draftItem.Ptr;
            decimal quantity = draftItem.Count;
            
            int fkAkcija = 0;
            long discountId = draftItem.DiscountId;
            
            decimal cenaCenovnik;
            decimal procenatPopusta;
            decimal akcijskaCena;
            // With a forced discount, the first entry takes its prices from
            // ForcedReceiptParameters instead of the draft item's own prices.
            if (draftItem.ForcedDiscountApplied)
            {
                cenaCenovnik = draftItem.ForcedReceiptParameters.CenaCenovnik;
                procenatPopusta = draftItem.ForcedReceiptParameters.ProcenatAkcijskogPopusta;
                akcijskaCena = draftItem.ForcedReceiptParameters.CenaAkcijska;
            }
            else
            {
                cenaCenovnik = draftItem.OriginalPrice;
                procenatPopusta = draftItem.DiscountPercent;
                akcijskaCena = draftItem.Fiscal.Price;
            }

            // Example: Off 10 with OriginOff 0 gives type 5. Off 0 with OriginOff 0 gives 0, and
            // then no ordinary entry is logged.
            fkAkcija = (draftItem.Off > 0 && draftItem.OriginOff == 0) ? 5 : draftItem.OriginOff;
            // Example: CenaCenovnik 100 and AkcijskaCena 80 give IznosPopusta 20.
            decimal iznosPopusta = cenaCenovnik - akcijskaCena; 
          
            if (fkAkcija > 0)
                item.BasketItemDiscountLog.Add(new BasketItemDiscountLog(fkArtikal, discountId, fkAkcija, quantity, cenaCenovnik, iznosPopusta, procenatPopusta, akcijskaCena));
            
            // The forced entry is added whatever type was found above, so a forced discount alone
            // still leaves one entry.
            if (draftItem.ForcedDiscountApplied)
            {
                cenaCenovnik = draftItem.ForcedReceiptParameters.CenaNominalnaForsiraniPopust;
                procenatPopusta = draftItem.ForcedReceiptParameters.ProcenatForsiranogPopusta;
                akcijskaCena = draftItem.ForcedReceiptParameters.CenaForsirana;
                fkAkcija = draftItem.ForcedReceiptParameters.AcModel;
                discountId = draftItem.ForcedReceiptParameters.IdAkcije;

                iznosPopusta = cenaCenovnik - akcijskaCena; 
                item.BasketItemDiscountLog.Add(new BasketItemDiscountLog(fkArtikal, discountId, fkAkcija, quantity, cenaCenovnik, iznosPopusta, procenatPopusta, akcijskaCena));
            }
        }
        
       private IList<BasketItemDiscountLog> DraftItemDiscount(IList<DraftItem> draftItems)
        {
            int fkArtikal;
            long discountId;
            int fkAkcija = 0;
            decimal kolicina_Izlaz;
            decimal cenaCenovnik;
            decimal iznosPopusta;
            decimal procenatPopusta;
            decimal akcijskaCena;   // cena pod akcijskim popustima 
            
            IList<BasketItemDiscountLog> bsDiscountList = new List<BasketItemDiscountLog>(); 

            foreach (DraftItem drItem in draftItems)
            {
                discountId = drItem.DiscountId;
                // Same type rule as in AddDiscountLog, but here a zero type is still logged.
                fkAkcija = drItem.Off > 0 && drItem.OriginOff == 0 ? 5 : drItem.OriginOff;
                // Entries of type 59 or 60 whose original price equals the fiscal price are left
                // out, so these types show only when there is a price difference.
                if ((fkAkcija == 60 || fkAkcija == 59) && drItem.OriginalPrice == drItem.Fiscal.Price)
                {
                    continue;
                }
                fkArtikal = drItem.Ptr;
                kolicina_Izlaz = drItem.Count;
                cenaCenovnik = drItem.OriginalPrice;
                procenatPopusta = drItem.DiscountPercent;
                akcijskaCena = drItem.Fiscal.Price;
                iznosPopusta = cenaCenovnik - akcijskaCena;
                
                bsDiscountList.Add(new BasketItemDiscountLog(fkArtikal, discountId, fkAkcija, kolicina_Izlaz, cenaCenovnik, iznosPopusta, procenatPopusta, akcijskaCena));
            }

            return bsDiscountList;
        }
        
       public void DiscountLog(Basket.Item item)
       {
           AddDiscountLog(drItem, item);
       }
    }
}
