namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The tax of a draft's items for a partner document imported from another document (the
    /// basket's prices); PartnerDocumentFiscalWrapper hands it to the advance payments.
    /// </summary>
    internal class DraftTaxCalculatorOnBasket : IDraftTaxCalculator
    {
        private readonly DraftItemCollection items;

        internal DraftTaxCalculatorOnBasket(DraftItemCollection items)
        {
            this.items = items;
        }
    }
}
