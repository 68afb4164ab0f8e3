/*
 * Placeholder date helper: ValidateMethod reports no errors, and Buffer returns reader, which
 * nothing in this class assigns, so the value is null.
 */
using System;

namespace Albeno.Pos.Devices
{
    internal class ReceiptFiscalDateTimeHelperNone : IReceiptFiscalDateTimeHelper
    {
        #region Fields
        private DateTime? reader;
        #endregion

        #region Interface IReceiptFiscalDateTimeHelper
        public Errors ValidateMethod()
        {
            return null;
        }

        public DateTime? Buffer
        {
            get { return this.reader; }
        }
        #endregion
    }
}
