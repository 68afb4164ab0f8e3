/*
 * Maps the payment type names used in configuration to payment enum values and back, with one case
 * per type. From and To are inverses for the six named types; anything else becomes None in either
 * direction.
 */
using ESIR_API.Configurator;
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    public class InvoiceFiscalizationPaymentConverter : IEsirConfigurationValueConverter<InvoiceFiscalizationRequest.PaymentTypeEnum>
    {
        /// <summary>
        /// Routine to convert value from config section to enum value
        /// </summary>
        /// <param name="value">value from config section</param>
        /// <returns>enum value</returns>
        public InvoiceFiscalizationRequest.PaymentTypeEnum From(string value)
        {
            // Matching is exact and case-sensitive: "Cash" gives Cash, but "cash", "None", an
            // empty string or null all fall to the default.
            switch (value)
            {
                case "Cash":
                    return InvoiceFiscalizationRequest.PaymentTypeEnum.Cash;
                case "Card":
                    return InvoiceFiscalizationRequest.PaymentTypeEnum.Card;
                case "Check":
                    return InvoiceFiscalizationRequest.PaymentTypeEnum.Check;
                case "WireTransfer":
                    return InvoiceFiscalizationRequest.PaymentTypeEnum.WireTransfer;
                case "Voucher":
                    return InvoiceFiscalizationRequest.PaymentTypeEnum.Voucher;
                case "MobileMoney":
                    return InvoiceFiscalizationRequest.PaymentTypeEnum.MobileMoney;
                // No error is raised for unknown text, so a misspelled config value silently reads
                // as None.
                default:
                    return InvoiceFiscalizationRequest.PaymentTypeEnum.None;

            }

        }

        /// <summary>
        /// Routine to convert enum value to config section value
        /// </summary>
        /// <param name="value">enum value</param>
        /// <returns>value for config section</returns>
        public string To(InvoiceFiscalizationRequest.PaymentTypeEnum value)
        {
            // Writes the exact names From accepts, so a value written and read back comes out the
            // same.
            switch (value)
            {
                case InvoiceFiscalizationRequest.PaymentTypeEnum.Cash:
                    return "Cash";
                case InvoiceFiscalizationRequest.PaymentTypeEnum.Card:
                    return "Card";
                case InvoiceFiscalizationRequest.PaymentTypeEnum.Check:
                    return "Check";
                case InvoiceFiscalizationRequest.PaymentTypeEnum.WireTransfer:
                    return "WireTransfer";
                case InvoiceFiscalizationRequest.PaymentTypeEnum.Voucher:
                    return "Voucher";
                case InvoiceFiscalizationRequest.PaymentTypeEnum.MobileMoney:
                    return "MobileMoney";
                // None, and any value without a case here, is written as "None", which From maps
                // back to None through its default.
                default:
                    return "None";

            }

        }
    }
}
