/*
 * Builds discount log entries for a basket item from the ReceiptItem given to the constructor and
 * its Record. It appends up to two: one for the record's own discount and one for a forced
 * discount.
 */
using Albeno.Pos.StartLife;
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos
{
    class BasketItemDiscountLogReceiptItem : IBasketItemDiscountLog
    {
        private ReceiptItem RecItem;
        
        internal BasketItemDiscountLogReceiptItem(ReceiptItem receiptItem)
        {
            RecItem = receiptItem;
        }

        public void AddDiscountLog(ReceiptItem receiptItem, Basket.Item item)
        {
            
            int fkArtikal;
            long discountId;
            int fkAkcija = 0;
            decimal kolicina_Izlaz;
            decimal cenaCenovnik;
            decimal iznosPopusta;
            decimal procenatPopusta;
            decimal akcijskaCena;

            // A null Record throws here, before anything is logged.
            ReceiptRecord recordItem = receiptItem.Record;

            fkArtikal = recordItem.Ptr;
            kolicina_Izlaz = receiptItem.Count;
            // With a forced discount, the first entry's prices come from ForcedReceiptParameters;
            // otherwise they come from the record, with its fiscal price as AkcijskaCena.
            if (receiptItem.ForcedDiscountApplied)
            {
                cenaCenovnik = receiptItem.ForcedReceiptParameters.CenaCenovnik;
                procenatPopusta = receiptItem.ForcedReceiptParameters.ProcenatAkcijskogPopusta;
                akcijskaCena = receiptItem.ForcedReceiptParameters.CenaAkcijska;
            }
            else
            {
                cenaCenovnik = recordItem.OriginalPrice;
                procenatPopusta = recordItem.DiscountPercent;
                akcijskaCena = recordItem.Fiscal.Price;
            }
            // The type is read straight from record.AcModel, unlike the draft logger, which
            // derives it from Off and OriginOff. A record changed by Basket.Item.Modify carries
            // the online-price modifier here.
            fkAkcija = recordItem.AcModel;
            discountId = recordItem.DiscountId;
            iznosPopusta = cenaCenovnik - akcijskaCena;
            
            // A zero or negative type gives no ordinary entry, but the forced entry below is still
            // added.
            if (fkAkcija > 0)
                item.BasketItemDiscountLog.Add(new BasketItemDiscountLog(fkArtikal, discountId, fkAkcija, kolicina_Izlaz, cenaCenovnik, iznosPopusta, procenatPopusta, akcijskaCena));
            
            if(receiptItem.ForcedDiscountApplied)
            {
                cenaCenovnik = receiptItem.ForcedReceiptParameters.CenaNominalnaForsiraniPopust;
                procenatPopusta = receiptItem.ForcedReceiptParameters.ProcenatForsiranogPopusta;
                akcijskaCena = receiptItem.ForcedReceiptParameters.CenaForsirana;

                fkAkcija = receiptItem.ForcedReceiptParameters.AcModel;
                discountId = receiptItem.ForcedReceiptParameters.IdAkcije;

                iznosPopusta = cenaCenovnik - akcijskaCena; 
                item.BasketItemDiscountLog.Add(new BasketItemDiscountLog(fkArtikal, discountId, fkAkcija, kolicina_Izlaz, cenaCenovnik, iznosPopusta, procenatPopusta, akcijskaCena));
            }
            
        }
        
        public void DiscountLog(Basket.Item item)
        {
            AddDiscountLog(RecItem, item);
        }
    }
}
