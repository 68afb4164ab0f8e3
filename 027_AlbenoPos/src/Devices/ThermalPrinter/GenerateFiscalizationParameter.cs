/*
 * Wraps a receipt-id generator so it can be passed as a single parameter object. The property
 * returns the same instance that was given to the constructor.
 */
namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class GenerateFiscalizationParameter
    {
        private IGenerateFiscalizationReceiptId generateReceipt;

        internal GenerateFiscalizationParameter(IGenerateFiscalizationReceiptId generateReceipt)
        {
            this.generateReceipt = generateReceipt;
        }

        public IGenerateFiscalizationReceiptId GenerateReceiptateReceipt
        {
            get { return generateReceipt; }
        }
    }
}
