/*
 * Maps a record keyed by a long ID with a required request id and response text; its InvoiceNumber
 * is optional text.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SYVEREL.Database
{
    public class LastInvoice
    {
        [Required] public string RequestId { get; set; }

        public string InvoiceNumber { get; set; }

        [Required] public string InvoiceResponse { get; set; }

        [Key]
        [Column("ID")]
        public long Id { get; set; }
    }
}
