/*
 * Prompts for a buyer id through a predefined-list text input dialog and keeps what was entered.
 * The value exists only after ValidateMethod has shown the dialog, so BufferWrapped returns null
 * before that.
 */
using System;
using Albeno.Pos.UI.Forms;
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    internal class ReceiptFiscalParameterManual : IReceiptFiscalStringHelper
    {
        #region Fields
        private IWin32Window owner;

        private string reader;
        #endregion

        #region Constructors
        public ReceiptFiscalParameterManual(IWin32Window owner)
        {
            this.owner = owner;
        }
        #endregion

        #region Interface IReceiptFiscalStringHelper
        public Errors ValidateMethod()
        {
            // The using block disposes the dialog after its Buffer has been copied into reader.
            using (PredefinedListTextBoxInput input = new PredefinedListTextBoxInput(new SubListInputBuyerIdManual()))
            {
                input.ShowDialog(owner);
                this.reader = input.Buffer;
            }
            // A null or empty entry logs a warning and returns Errors holding an upper-cased copy
            // of the same text.
            if (string.IsNullOrEmpty(this.reader))
            {
                Logger.Log.WarnFormat("Niste uneli neophodne podatke. Ukoliko ne želite da izdate gotovinski račun isključite opciju");
                return new Errors("Niste uneli neophodne podatke. Ukoliko ne želite da izdate gotovinski račun isključite opciju".ToUpper());
            }
            return null;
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
