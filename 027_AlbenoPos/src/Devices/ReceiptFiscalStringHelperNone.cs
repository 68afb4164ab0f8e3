/*
 * Placeholder string helper: ValidateMethod always returns null, and BufferWrapped returns the
 * reader field, which nothing here assigns, so it stays null.
 */
namespace Albeno.Pos.Devices
{
    internal class ReceiptFiscalStringHelperNone : IReceiptFiscalStringHelper
    {
        #region Fields
        private string reader;
        #endregion

        #region Interface IReceiptFiscalStringHelper
        public Errors ValidateMethod()
        {
            return null;
        }

        public string BufferWrapped()
        {
            return this.reader;
        }
        #endregion
    }

}
