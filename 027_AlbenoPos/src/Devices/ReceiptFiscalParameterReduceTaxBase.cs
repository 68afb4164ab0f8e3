/*
 * Holds a reduce-tax flag fixed at construction; ReduceTax reports exactly the value that was
 * passed in.
 */
namespace Albeno.Pos.Devices
{
    class ReceiptFiscalParameterReduceTaxBase : IReceiptFiscalParameterReduceTax
    {
        bool reduceTax;
        internal ReceiptFiscalParameterReduceTaxBase(bool reduceTax)
        {
            this.reduceTax = reduceTax;
        }
        #region IReceiptFiscalParameterReduceTax Members

        public bool ReduceTax
        {
            get
            {
                return reduceTax;
            }
        }

        #endregion
    }
}
