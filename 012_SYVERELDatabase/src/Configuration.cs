/*
 * Maps one row of device settings, keyed by the text MRC column rather than a numeric id.
 * Versions, make, model, language, card reader, ports, periods and paths are required, while the
 * proxy, audit and time-server values are optional.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SYVEREL.Database
{
    public class Configuration
    {
        [Required] public string LastInvoiceNumber { get; set; }

        [Required] public string HardwareVersion { get; set; }

        [Required] public string SoftwareVersion { get; set; }

        /// <summary>
        /// [Column] stores this property under the name MRC, so queries and schema must use that
        /// name; as the key, each row needs a distinct value.
        /// </summary>
        [Key]
        [Column("MRC")]
        public string Mrc { get; set; }

        [Required] public string Make { get; set; }
        [Required] public string Model { get; set; }
        [Required] public string SupportedLanguage { get; set; }
        /// <summary>
        /// As a non-nullable long with no [Required], Offline always has a value, 0 when never set.
        /// </summary>
        public long Offline { get; set; }
        public string LastAudit { get; set; }

        [Required] public string CardReaderName { get; set; }

        [Required] public string DatabaseVersion { get; set; }

        public string LastTimeServerUpdate { get; set; }

        [Required] public int WebSitePort { get; set; }

        [Required] public int OnlineAuditPeriodSeconds { get; set; }

        [Required] public string LicenceActivationPath { get; set; }

        /// <summary>
        /// Nullable, so a row with no recorded invoice time stores null rather than a default date.
        /// </summary>
        public DateTime? LastInvoiceDateTime { get; set; }

        public string ProxyPath { get; set; }

        public string ProxyUsername { get; set; }

        public string ProxyPassword { get; set; }

        [Required] public int TimerPeriodSeconds { get; set; }
    }
}
