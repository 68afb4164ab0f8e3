/*
 * Maps one stored invoice keyed by a long ID. The request, response and audit package are required
 * text, and the UID is required. It also holds numeric Uploaded and InvoiceNumber values, optional
 * SE_Data bytes and a nullable fiscalization time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SYVEREL.Database
{
    public class Invoices
    {
        public string RequestId { get; set; }

        [Required] public string InvoiceRequest { get; set; }

        [Required] public string InvoiceResponse { get; set; }

        [Required] public string AuditPackage { get; set; }

        [Required]
        [Column("UID")]
        public string Uid { get; set; }

        public long Uploaded { get; set; }

        public long InvoiceNumber { get; set; }

        [Key]
        [Column("ID")]
        public long Id { get; set; }

        public byte[] SE_Data { get; set; }

        public DateTime? FiscalizationDateTime { get; set; }
    }
}
