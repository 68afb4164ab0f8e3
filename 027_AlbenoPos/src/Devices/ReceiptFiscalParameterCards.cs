/*
 * Produces the buyer-ID string helper for card payments. The factory returns a
 * ReceiptFiscalParameterCards only for a TmSrb device with a non-empty tax code, and null
 * otherwise. On the helper, ValidateMethod must run before BufferWrapped, because validation
 * replaces the raw tax code with the merged buyer ID.
 */
using System;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.SCO;

namespace Albeno.Pos.Devices
{
    class ReceiptFiscalParameterLoyaltyCardFactory
    {
        internal IReceiptFiscalStringHelper Create(string taxCode, Master owner, IFiscal fiscal)
        {
            if (fiscal is TmSrb && !string.IsNullOrEmpty(taxCode))
            {
                return new ReceiptFiscalParameterCards(owner, taxCode);
            }
            return null;
        }
    }

    class ReceiptFiscalParameterCards : IReceiptFiscalStringHelper
    {
        Master owner;
        /// <summary>
        /// Holds the raw tax code until ValidateMethod succeeds, and the merged buyer ID after
        /// that.
        /// </summary>
        string reader;
        public ReceiptFiscalParameterCards(Master owner, string pib)
        {
            this.reader = pib;
            this.owner = owner;
        }

        #region IReceiptFiscalStringHelper Members

        public Errors ValidateMethod()
        {
            // An empty code returns an Errors object with the upper-cased message and leaves the
            // buffer unchanged; a null return means success.
            if (string.IsNullOrEmpty(reader))
            {
                Logger.Log.WarnFormat("Niste uneli neophodne podatke. Ukoliko ne zelite da platite internom karticom iskljucite opciju");
                return new Errors("Niste uneli neophodne podatke. Ukoliko ne zelite da platite internom karticom iskljucite opciju".ToUpper());
            }
            IBuyerIdMerger buyerIdMerger = new BuyerIdMergerId12(owner, PredefinedListBuyerIdType.PIB_KUPCA);
            reader = buyerIdMerger.Merge(reader);
            Logger.Log.WarnFormat("ReceiptFiscalParameterCards.OnValidateMethod ==> BuyerIdBuffer = " + reader);
            return null;
        }

        public string BufferWrapped()
        {
            return reader;
        }

        #endregion
    }
}
