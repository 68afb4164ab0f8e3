/*
 * Adds a printed summary of the barcode item discount to the draft's documents. It reads
 * BarcodeAppliedAmount, which BarcodeTradeItemReceiptModifier.AddReport accumulates, so that
 * amount has to be filled before this runs.
 */
using Albeno.Pos.Formats;
using Albeno.Pos.UI;
using System.Collections.Specialized;

namespace Albeno.Pos.Discounts
{
    internal class BarcodeTradeItemReceiptReceiptModifier : IReceiptModifier
    {
        private readonly bool printNonFiscalReceipt;
        private readonly string currencyDisplayShortName;
        private readonly NonFiscalReceiptConfiguration configuration;

        public BarcodeTradeItemReceiptReceiptModifier(bool printNonFiscalReceipt, string currencyDisplayShortName, NonFiscalReceiptConfiguration configuration)
        {
            this.printNonFiscalReceipt = printNonFiscalReceipt;
            this.currencyDisplayShortName = currencyDisplayShortName;
            this.configuration = configuration;
        }

        public DiscountType Discount
        {
            get { return DiscountType.BarcodeTradeItem; }
        }

        public void Modify()
        {
        }

        public void Reverse()
        {
        }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        {
        }

        public void ReverseReceipt(Receipt receipt)
        {
        }

        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            // Nothing prints unless non-fiscal receipts are on, the configuration asks for this
            // discount, and a nonzero amount was applied.
            if (!printNonFiscalReceipt || !configuration.PrintBarcodeTradeItem) return;
            if (draft.BarcodeAppliedAmount == 0) return;

            // With cumulative discount reporting configured, this separate block is left out.
            if (!configuration.PrintReportCummulativeDiscount)
            {
                // Blank lines frame a title and the amount, formatted with two decimals and
                // followed by the currency short name.
                StringCollection report = new StringCollection();
                report.Add(string.Empty);
                report.Add(Strings.List[440]);
                report.Add(string.Format(Strings.List[441], draft.BarcodeAppliedAmount.ToString("N2", Digits.LocalFull), currencyDisplayShortName));
                report.Add(string.Empty);
                draft.Documents.Add(report);
            }
        }

    }
}
