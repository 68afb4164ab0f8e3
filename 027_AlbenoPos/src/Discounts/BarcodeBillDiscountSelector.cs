/*
 * Lets the operator pick a barcode discount kind, bill or trade item, in a choice dialog, then
 * opens a detail dialog for that kind. Only kinds for which the manager returns at least one
 * discount are offered, and with none the method returns without showing anything. The detail
 * dialog is built from a layout that matches the chosen kind. When both kinds are offered, the
 * choice dialog returns after each detail dialog until the operator picks nothing.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Discounts
{
    internal class BarcodeBillDiscountSelector : IBillDiscountSelector
    {
        private readonly ReceiptModifiersManager manager;

        private readonly IList<string> barcodes;

        internal BarcodeBillDiscountSelector(ReceiptModifiersManager manager, IList<string> barcodes)
        {
            this.barcodes = barcodes;
            this.manager = manager;
        }

        public void Select(IWin32Window owner)
        {
            Dictionary<DiscountType, string> discountDictionary = new Dictionary<DiscountType, string>();

            DiscountType type = DiscountType.Null;

            // Each kind is offered only when the manager has entries for it; the label comes from
            // the shared string table, the same index the matching layout uses for its header.
            if (this.manager.DiscountBarCode(DiscountType.BarcodeBill).Count > 0)
            {
                discountDictionary.Add(DiscountType.BarcodeBill, Strings.List[966]);
            }

            if (this.manager.DiscountBarCode(DiscountType.BarcodeTradeItem).Count > 0)
            {
                discountDictionary.Add(DiscountType.BarcodeTradeItem, Strings.List[967]);
            }

            if (discountDictionary.Count == 0)
            {
                return;
            }

            bool isBreak = false;

            do
            {
                // With a single kind offered, the loop runs once. With two kinds, it repeats until
                // the choice dialog returns Null, so the operator can visit both lists.
                if (discountDictionary.Count == 1)
                {
                    isBreak = false;
                }
                else
                {
                    isBreak = true;
                }

                using (ManualDiscountButtonChoice manualChoice = new ManualDiscountButtonChoice(discountDictionary, 690))
                {
                    manualChoice.ShowDialog(owner);

                    // Result is read before the dialog is disposed at the end of the using block.
                    type = manualChoice.Result;
                }

                // A Null result means no choice was made, which ends both the single-pass and the
                // repeating case.
                if (type == DiscountType.Null)
                {
                    return;
                }

                IDiscountBarCodeDManualLayout manual;
                // Any kind other than BarcodeBill is treated as trade item, since only these two
                // are put into the dictionary.
                if (type == DiscountType.BarcodeBill)
                {
                    manual = new DiscountBarCodeBillDiscountManualLayout(this.manager.DiscountBarCode(DiscountType.BarcodeBill), this.barcodes);
                }
                else
                {
                    manual = new BarcodeTradeItemDiscountManualLayout(this.manager.DiscountBarCode(DiscountType.BarcodeTradeItem), this.barcodes);
                }

                using (BarcodeDiscountManual result = new BarcodeDiscountManual(manual, this.manager, this.barcodes))
                {
                    result.ShowDialog(owner);
                }
            }
            while (isBreak);
        }
    }
}
