/*
 * Asks for the buyer's PIB. It first opens the partner picker and takes the chosen partner's Tag.
 * If that yields nothing, it offers manual text entry after a yes/no prompt. A non-empty value is
 * passed through BuyerIdMergerId12 and kept for BufferWrapped, and an empty one ends in an error.
 */
using System;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Handlers.QueryElements;
using Albeno.Pos.Entities;

namespace Albeno.Pos.Devices
{
    internal class ReceiptFiscalParameterPib : IReceiptFiscalStringHelper
    {
        #region Fields
        private Master owner;

        private string reader;

        private Host host;
        #endregion

        #region Constructors
        public ReceiptFiscalParameterPib(Master owner, Host host)
        {
            this.host = host;
            this.owner = owner;
        }
        #endregion

        #region Interface IReceiptFiscalStringHelper
        public Errors ValidateMethod()
        {
            Partners partners = new Partners(host, owner, false);
            partners.ShowDialog(owner);
            Partners.ResultStatusType result = partners.ResultStatus;
            // Cancelling is only logged. The Tag is still read below and may be empty.
            if (result == Partners.ResultStatusType.Cancel)
            {
                Logger.Log.Warn("User did not choose partner...preparing cash account printing...");
            }
            try
            {
                // Any exception while reading Result.Tag sets reader to null, which leads into the
                // manual-entry offer.
                this.reader = partners.Result.Tag;
            }
            catch
            {
                this.reader = null;
            }
            if (string.IsNullOrEmpty(this.reader))
            {
                // The manual dialog appears only if the user agrees in the Permit prompt.
                // Declining leaves reader empty, which ends in the error below.
                if (Permit.Show(owner, "Kupac sa PIB je neophodan podatak za gotovinski račun.", "Da li želite ručni unos PIB?"))
                {
                    using (TextBoxInputLetterNumericGeneric input = new TextBoxInputLetterNumericGeneric(new TextBoxInputSingle("PIB kupca")))
                    {
                        input.ShowDialog(owner);
                        this.reader = input.Buffer;
                    }
                }
            }
            if (string.IsNullOrEmpty(this.reader))
            {
                Logger.Log.WarnFormat("Niste uneli neophodne podatke. Ukoliko ne želite da izdate gotovinski račun isključite opciju");
                return new Errors("Niste uneli neophodne podatke. Ukoliko ne želite da izdate gotovinski račun isključite opciju".ToUpper());
            }
            else
            {
                IBuyerIdMerger merger = new BuyerIdMergerId12(owner, PredefinedListBuyerIdType.PIB_KUPCA);
                // The merged value replaces the raw entry, so BufferWrapped returns the merger's
                // output.
                this.reader = merger.Merge(this.reader);
                return null;
            }
        }

        public string BufferWrapped()
        {
            try
            {
                return this.reader;
            }
            catch
            {
                return this.reader;
            }
        }
        #endregion
    }

}
