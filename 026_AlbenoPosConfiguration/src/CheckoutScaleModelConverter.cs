/*
 * From ignores its input and returns one fixed model constant, and To returns one fixed lower-case
 * name for any model.
 */
namespace Albeno.Pos.Configuration
{
    internal class CheckoutScaleModelConverter : IPosConfigurationValueConverter<CheckoutScaleModelType>
    {
        public CheckoutScaleModelType From(string value)
        {
            return CheckoutScaleModelType.BizerbaCs300;
        }

        public string To(CheckoutScaleModelType value)
        {
            return "bizerbacs300";
        }
    }
}
