/*
 * Collects the buyer's PIB by typing alone. ValidateMethod shows a single-field text input,
 * rejects an empty entry with an error, and otherwise stores the BuyerIdMergerId12 result for
 * BufferWrapped.
 */
using System;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    internal class ReceiptFiscalParameterPibManual : IReceiptFiscalStringHelper
    {
        #region Fields
        private Master owner;

        private string reader;
        #endregion

        #region Constructors
        public ReceiptFiscalParameterPibManual(Master owner)
        {
            this.owner = owner;
        }
        #endregion

        #region Interface IReceiptFiscalStringHelper
        public Errors ValidateMethod()
        {
            // The input form is disposed when the using block ends, after its Buffer has been
            // copied.
            using (TextBoxInputLetterNumericGeneric input = new TextBoxInputLetterNumericGeneric(new TextBoxInputSingle("PIB kupca")))
            {
                input.ShowDialog(owner);
                this.reader = input.Buffer;
            }
            // Null or empty input returns Errors carrying the upper-cased warning text, and reader
            // keeps that empty value.
            if (string.IsNullOrEmpty(this.reader))
            {
                Logger.Log.WarnFormat("Niste uneli neophodne podatke. Ukoliko ne želite da izdate gotovinski račun isključite opciju");
                return new Errors("Niste uneli neophodne podatke. Ukoliko ne želite da izdate gotovinski račun isključite opciju".ToUpper());
            }
            else
            {
                IBuyerIdMerger merger = new BuyerIdMergerId12(owner, PredefinedListBuyerIdType.PIB_KUPCA);
                // Uses the PIB_KUPCA type. The merged result overwrites the typed text.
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
