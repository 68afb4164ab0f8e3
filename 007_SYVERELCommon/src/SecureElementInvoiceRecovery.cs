/*
 * Holds owner and tax details recovered from a secure element: Uid, verify URL, tax groups,
 * business and address fields, and raw public key bytes.
 */
namespace SYVEREL.Common
{
    public class SecureElementInvoiceRecovery
    {
        public string Uid { get; set; }
        public string VerifyUrl { get; set; }
        public string AllTaxGroups { get; set; }
        public string BusinessName { get; set; }
        public string LocationName { get; set; }
        public string Tin { get; set; }
        public string Address { get; set; }
        public string District { get; set; }
        public byte[] TaxCorePublicKey { get; set; }
    }
}
