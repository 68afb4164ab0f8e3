/*
 * Performs the fiscal steps for voiding returned items. It opens a void fiscal receipt and
 * registers each Back as a void item. InsertReceipt writes no draft and returns null. Opening
 * returns null unless NoVoidItemOnFiscal is set. ReceiptEnumeratorIndex is 1.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;

namespace Albeno.Pos.UI.Forms
{
    class ReceiptOnBacksVoided : IReceiptOnBacks
    {
        #region IReceiptOnBacks Members

        public Errors OpenReceiptOnFiscal(ReceiptsStatistics statistics, IFiscal fiscal, Host host)
        {
            if (!fiscal.NoVoidItemOnFiscal) return null;
            // The header with POS and Receipt - 1 is printed only under online fiscalization;
            // otherwise the void receipt opens without it.
            if (fiscal.OnLineFiscalization)
            {
                fiscal.Header(fiscal.LinePtr, fiscal.ReceiptNoLabeler() +
                string.Format("[{0}-{1}]", host.PosNumber, host.User.Point.Receipt - 1));
            }
            return fiscal.OpenVoidFiscalReceipt(statistics, fiscal.User, host.PosNumber);
        }

        public Errors RegisterReceiptItem(Back record, IFiscal fiscal)
        {
            return fiscal.RegisterVoidReceiptItem(record);
        }

        public Errors InsertReceipt(Draft draft, IFiscal fiscal, Host host)
        {
            return null;
        }

        public int ReceiptEnumeratorIndex
        {
            get { return 1; }
        }

        #endregion
    }
}
