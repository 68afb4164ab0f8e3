/*
 * Placeholder decimal helper: ValidateMethod always returns null, and Buffer returns the reader
 * field, which this class never assigns, so it stays null.
 */
using System;

namespace Albeno.Pos.Devices
{
    internal class ReceiptFiscalDecimalHelperNone : IReceiptFiscalDecimalHelper
    {
        #region Fields
        private decimal? reader;
        #endregion

        #region Interface IReceiptFiscalDecimalHelper
        public Errors ValidateMethod()
        {
            return null;
        }

        public decimal? Buffer
        {
            get { return this.reader; }
        }
        #endregion
    }

}
