/*
 * Maps the QuantityWeight attribute: exactly "true" reads as Quantity, and any other text, empty
 * included, reads as Amount. Quantity writes "true" and every other value writes "false".
 */
namespace Albeno.Pos.Configuration
{
	class QuantityWeightBarcodeConverter : IPosConfigurationValueConverter<QuantityWeightBarcodeType>
	{
        public QuantityWeightBarcodeType From(string value)
        {
            if (value == "true")
                return QuantityWeightBarcodeType.Quantity;
            else
                return QuantityWeightBarcodeType.Amount;
        }

        public string To(QuantityWeightBarcodeType value)
        {
            if (value == QuantityWeightBarcodeType.Quantity)
                return "true";
            else
                return "false";
        }
	}
}
