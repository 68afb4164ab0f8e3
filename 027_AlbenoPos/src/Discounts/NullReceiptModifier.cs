/*
 * Receipt modifier whose members are all empty and whose discount type is Null. Running it through
 * any modifier loop leaves drafts and receipts unchanged.
 */
using Albeno.Pos.Hosts;

namespace Albeno.Pos.Discounts
{
    [System.Serializable]
    internal class NullReceiptModifier : IReceiptModifier
    {
        #region IReceiptModifier Members
        
        public DiscountType Discount
        {
            get { return DiscountType.Null; }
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
        }

        #endregion
    }
}
