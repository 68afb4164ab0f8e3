namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The tax of a draft's items for a manually entered sale (the draft's prices);
    /// PartnerFiscalWrapper hands it to the advance payments.
    /// </summary>
    internal class DraftTaxCalculatorOnDraft : IDraftTaxCalculator
    {
        private readonly DraftItemCollection items;

        internal DraftTaxCalculatorOnDraft(DraftItemCollection items)
        {
            this.items = items;
        }
    }
}
