/*
 * Performs the fiscal steps for the new receipt written after a return. It opens a normal fiscal
 * receipt under a header naming the POS and receipt number, registers each Back as a sale item and
 * saves the draft through the host. Opening and saving do nothing and return null unless
 * fiscal.NoVoidItemOnFiscal is set. ReceiptEnumeratorIndex is 0.
 */
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;

namespace Albeno.Pos.UI.Forms
{
    class ReceiptOnBacksNew : IReceiptOnBacks
    {
        #region IReceiptOnBacks

        public Errors OpenReceiptOnFiscal(ReceiptsStatistics statistics, IFiscal fiscal, Host host)
        {
            if (!fiscal.NoVoidItemOnFiscal) return null;
            // With online fiscalization the header uses Receipt - 1, otherwise Receipt itself. For
            // POS 3 and Receipt 57, the header ends in "[3-56]" online and "[3-57]" otherwise.
            int index = 0;
            if (fiscal.OnLineFiscalization)
            {
                index++;
            }
            fiscal.Header(fiscal.LinePtr, fiscal.ReceiptNoLabeler() +
                string.Format("[{0}-{1}]", host.PosNumber, host.User.Point.Receipt - index));
            return fiscal.OpenFiscalReceipt(statistics, fiscal.User, host.PosNumber);
        }

        public Errors RegisterReceiptItem(Back record, IFiscal fiscal)
        {
            // PriceOff fills both price arguments, and the seventh argument is fixed at 0.
            var tradeItem = new TradeItem(record.Ptr, record.Name, record.PriceOff, record.PriceOff,
                                   (byte)record.TariffFiscal, record.Name, 0M, record.ItemTagFiscal, record.IdItem, record.Jme, record.EanCode);
            // The item's Count is passed as the second argument, next to PriceOff.
            decimal discount = record.Count;
            return fiscal.RegisterReceiptItem(tradeItem, discount, record.PriceOff, 0);
        }

        public Errors InsertReceipt(Draft draft, IFiscal fiscal, Host host)
        {
            if (!fiscal.NoVoidItemOnFiscal) return null;
            return host.Draft(draft, false, false, (ProfitAppOnBacksHelper)null);
        }

        public int ReceiptEnumeratorIndex
        {
            get { return 0; }
        }

        #endregion
    }
}
