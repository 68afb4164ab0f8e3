/*
 * Maps payment type names in configuration text to the fiscal library's payment enum and back,
 * through two switch statements. From and To agree on the six names Cash, Card, Check,
 * WireTransfer, Voucher and MobileMoney, so these round-trip unchanged. Every other value
 * collapses: unknown text becomes Other, and Other becomes "None".
 */
using ESIR_API.Configurator;

namespace ESIR_API
{
    using Albeno.Fiscal.Srb;

    /// <summary>
    /// Implements the generic configuration value converter for PaymentTypeEnum, with From and To
    /// as its two directions.
    /// </summary>
    public class InvoiceFiscalizationPaymentConverter : IEsirConfigurationValueConverter<InvoiceFiscalizationRequest.PaymentTypeEnum>
    {
        /// <summary>
        /// Worked example: From("WireTransfer") gives WireTransfer, while From("Wire Transfer") or
        /// From("cash") gives Other, so a misspelt name yields Other with no exception.
        /// </summary>
        public InvoiceFiscalizationRequest.PaymentTypeEnum From(string value)
        {
            // Names must match exactly, case included. Anything else, null included, gives Other.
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
                default:
                    return InvoiceFiscalizationRequest.PaymentTypeEnum.Other;
            }
        }

        public string To(InvoiceFiscalizationRequest.PaymentTypeEnum value)
        {
            // Other and any unlisted value give "None", which From maps back to Other.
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
                default:
                    return "None";
            }
        }
    }
}
