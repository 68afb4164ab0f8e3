/*
 * A receipt modifier that acts only on drafts. When the draft has an external loyalty identifier,
 * a non-fiscal document is appended to it. That document holds a caption, a line from the string
 * table, a blank line, the configured text wrapped to 30 characters, and a closing blank line.
 * Every other member does nothing, and Discount is Null.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Albeno.Pos.UI;

namespace Albeno.Pos.Discounts
{
    internal class ExternalLoyaltyReceiptModifier : IReceiptModifier
    {
        private readonly string caption;
        private readonly string nonFiscalText;

        public ExternalLoyaltyReceiptModifier(string caption, string nonFiscalText)
        {
            this.caption = caption;
            this.nonFiscalText = nonFiscalText;
        }

        public DiscountType Discount { get { return DiscountType.Null; } }

        public void Modify() { }

        public void Reverse() { }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt) { }

        public void ReverseReceipt(Receipt receipt) { }

        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            if (draft.ExternalLoyaltyIdentifier != null)
            {
                StringCollection document = new StringCollection();
                // A null or empty caption falls back to an upper-cased string-table entry.
                if (string.IsNullOrEmpty(this.caption))
                {
                    document.Add(Strings.List[559].ToUpper());
                }
                else
                {
                    document.Add(this.caption);
                }

                document.Add(Strings.List[185]);
                document.Add(string.Empty);

                // Each wrapped line is at most 30 characters wide, as set by the width passed to
                // the wrapper.
                IList<string> lines = Formats.WordWrapper.Wrap(this.nonFiscalText, 30);
                foreach (string line in lines)
                {
                    document.Add(line);
                }

                document.Add(string.Empty);

                draft.Documents.Add(document);
            }
        }
    }
}
