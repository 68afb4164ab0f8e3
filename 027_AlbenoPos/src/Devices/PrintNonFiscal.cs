/*
 * Prints a text slip as a non-fiscal receipt on the fiscal device itself, tagging its statistics
 * with 901 and returning whatever Errors the device reports, or null.
 */
using System.Collections.Specialized;
using System.Windows.Forms;

namespace Albeno.Pos.Devices
{
    class PrintNonFiscal : IPrintNonFiscalFacade
    {
        #region fields
        private readonly IFiscal fiscal;
        #endregion

        #region constructors

        internal PrintNonFiscal(IFiscal fiscal)
        {
            this.fiscal = fiscal;
            this.PrintDateTimeFooter = true;
        }    
        #endregion

        #region IPrintNonFiscalFacade Members

        public Errors WrapPrintsSlip(StringCollection document)
        {
            ReceiptsStatistics receiptsStatistics = new ReceiptsStatistics();
            receiptsStatistics.Tag = 901;

            return fiscal.PrintNonFiscalReceipt(receiptsStatistics, document);
        }
        
        public bool PrintDateTimeFooter
        {
            get;
            set;
        }
        #endregion
    }
}
