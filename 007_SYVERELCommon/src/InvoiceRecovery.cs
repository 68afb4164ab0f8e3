/*
 * Holds one recovered invoice record: request and response texts, identifiers, raw SE_Data bytes
 * and an audit package string.
 */
namespace SYVEREL.Common
{
    public class InvoiceRecovery
    {
        public string RequestId { get; set; }
        public string InvoiceRequest { get; set; }
        public string InvoiceResponse { get; set; }
        public string Uid { get; set; }
        public long Id { get; set; }
        public byte[] SE_Data { get; set; }
        public string AuditPackage { get; set; }
    }
}
