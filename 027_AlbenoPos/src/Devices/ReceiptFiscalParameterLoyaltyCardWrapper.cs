/*
 * Wraps creation of the card buyer-ID helper. The constructor asks
 * ReceiptFiscalParameterLoyaltyCardFactory for the helper, which may be null, then brings the
 * owner form to the front and activates it.
 */
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Devices
{
    class ReceiptFiscalParameterLoyaltyCardWrapper
    {
        IReceiptFiscalStringHelper receiptFiscalStringHelper;
        Errors check;
        internal ReceiptFiscalParameterLoyaltyCardWrapper(string tax, Master owner, IFiscal fiscal)
        {
            receiptFiscalStringHelper = new ReceiptFiscalParameterLoyaltyCardFactory().Create(tax, owner, fiscal);
            owner.BringToFront();
            owner.Activate();
        }

        #region Properties

        /// <summary>
        /// Null when the device is not TmSrb or the tax code is empty.
        /// </summary>
        internal IReceiptFiscalStringHelper ReceiptFiscalStringHelper
        {
            get
            {
                return receiptFiscalStringHelper;
            }
        }

        internal Errors ErrorCheck
        {
            get
            {
                return check;
            }
        }

        #endregion
    }
}
