/*
 * Holds the item count and two POS receipt numbers for a receipt footer. The parameterless
 * constructor gives zero items and two empty numbers. The other constructor asks the receipt-id
 * generator for the fiscal number exactly once.
 */
namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class EndOfReceiptFooter : IEndOfReceiptFooter
    {
        private int itemsCount;
        private string internalPosNumber;
        private string fiscalPosNumber;

        internal EndOfReceiptFooter()
        {
            itemsCount = 0;
            internalPosNumber = string.Empty;
            fiscalPosNumber = string.Empty;
        }

        internal EndOfReceiptFooter(int itemsCount, string internalPosNumber, IGenerateFiscalizationReceiptId generateFiscalizationReceipt, bool increment)
        {
            this.itemsCount = itemsCount;
            this.internalPosNumber = internalPosNumber;
            // The fiscal number is fixed at construction, with increment passed straight through
            // as the generator's flag. Later counter changes do not alter this footer.
            fiscalPosNumber = generateFiscalizationReceipt.Generate(increment);
        }

        public int ItemsCount
        {
            get { return itemsCount; }
        }

        public string InternalPosNumber
        {
            get { return internalPosNumber; }
        }

        public string FiscalPosNumber
        {
            get { return fiscalPosNumber; }
        }
    }
}
