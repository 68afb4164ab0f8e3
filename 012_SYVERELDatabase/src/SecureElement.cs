/*
 * Maps one secure element keyed by its text UID. It holds required tax core configuration, verify
 * URL, tax groups and business identity fields, plus an optional token, environment name and
 * public key bytes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SYVEREL.Database
{
    public class SecureElement
    {
        /// <summary>
        /// The same UID column name also appears as a required field on Invoices.
        /// </summary>
        [Key]
        [Column("UID")]
        public string Uid { get; set; }

        [Required] public string TaxCoreConfig { get; set; }

        [Required] public string VerifyUrl { get; set; }

        [Required] public string AllTaxGroups { get; set; }

        public string Token { get; set; }

        public string EnvironmentName { get; set; }

        [Required] public string BusinessName { get; set; }

        [Required] public string LocationName { get; set; }

        [Required] public string Tin { get; set; }

        [Required] public string Address { get; set; }

        [Required] public string District { get; set; }

        public byte[] TaxCorePublicKey { get; set; }
    }
}
