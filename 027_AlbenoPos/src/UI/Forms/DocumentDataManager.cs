/*
 * Turns a receipt fiscal parameter into a buyer-ID header entry. ValuateParameters must run before
 * BuyerId is read, or BuyerId stays null.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos.UI.Forms
{
    internal class DocumentDataManager 
    {
        private ReceiptFiscalParameter fiscalParameter;
        private IRacunZaglavljePodatak buyerId;
        internal DocumentDataManager(ReceiptFiscalParameter fiscalParameter)
        {
            this.fiscalParameter = fiscalParameter;

        }
        internal void ValuateParameters()
        {
            ValuateBuyerId();
        }
        private void ValuateBuyerId()
        {
            // The entry is built only when a parameter exists and its BuyerIdWrapped text is
            // non-empty. Ptr is 0 and the wrapped text is passed as the buffer.
            if (fiscalParameter != null && !string.IsNullOrEmpty(fiscalParameter.BuyerIdWrapped))
            {
                buyerId = new RacunZaglavljePodatak(0, InsertRacunZaglavljePodatakType.BuyerIdOnDocumentReceiptFlag, fiscalParameter.BuyerIdWrapped); 
            }
     
        }
        internal IRacunZaglavljePodatak BuyerId{
            get
            {
                return buyerId;
            }
        }

    }
}
