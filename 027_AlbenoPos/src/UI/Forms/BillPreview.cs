namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Bill preview with the discounts applied: one line per draft item and the total, in the
    /// currency given (rounded to whole units when the printer rounds the total on payment).
    /// </summary>
    internal class BillPreview : ListDialog
    {
        internal BillPreview(Draft draft, string currency, string title, bool roundTotalOnPayment)
            : base(string.Format("{0} {1}", Strings.List[616], title).Trim(),
                   string.Format("{0} {1} {2}", Strings.List[495], (roundTotalOnPayment ? decimal.Round(draft.Items.Total, 0) : draft.Items.Total).ToString("N2", Formats.Digits.Local), currency),
                   Strings.List[621],
                   Lines(draft))
        {
        }

        private static Albeno.Pos.Search.ResultCollection Lines(Draft draft)
        {
            Albeno.Pos.Search.ResultCollection lines = new Albeno.Pos.Search.ResultCollection();
            foreach (DraftItem item in draft.Items)
            {
                lines.Add(new Albeno.Pos.Search.Result(item.Ptr, item.Ean, string.Format("{0}  {1} x {2} = {3}",
                    item.Fiscal.NameItemScreenDisplay,
                    item.Count.ToString("N3", Formats.Digits.Local),
                    item.Price.ToString("N2", Formats.Digits.Local),
                    (item.Count * item.Price).ToString("N2", Formats.Digits.Local))));
            }
            return lines;
        }
    }
}
