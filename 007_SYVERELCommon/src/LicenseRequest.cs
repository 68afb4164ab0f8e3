/*
 * Describes one license request: product and registration details, client environment and network
 * data, hardware identifiers, usage and limit figures, and tax-core settings. It has no behaviour;
 * the sender fills the properties and the receiver reads them.
 */
using System;

namespace SYVEREL.Common
{
    public class LicenseRequest
    {
        public string ProductID { get; set; }
        public string RegistrationKey { get; set; }
        public string PIB { get; set; }
        public string HardwareID { get; set; }
        public string SerialNumber { get; set; }
        public string ProductVersion { get; set; }
        /// <summary>
        /// ExpirationDateOnClient and ClientDateTime are not nullable, so when unset they hold
        /// DateTime.MinValue.
        /// </summary>
        public DateTime ExpirationDateOnClient { get; set; }

        public string ClientIP { get; set; }
        public string ClientPort { get; set; }
        public string ClientOS { get; set; }
        public string ClientDeviceName { get; set; }
        public DateTime ClientDateTime { get; set; }
        public string UserDeviceName { get; set; }
        public string ProductState { get; set; }
        public string Korisnik { get; set; }
        public string JID { get; set; }
        public string ProdajnoMesto { get; set; }
        public string Adresa { get; set; }
        public string Opstina { get; set; }
        /// <summary>
        /// These decimals and the date below are nullable, so null stays distinct from zero, unlike
        /// the long counts further down, which default to 0.
        /// </summary>
        public decimal? TrenutniLimit { get; set; }
        public decimal? IskoriscenostLimita { get; set; }
        public DateTime? BEExpirationDate { get; set; }

        public long ClientHddFreeSpace { get; set; }
        public string PoslednjiKreiraniDokumentBroj { get; set; }
        public DateTime? PoslednjiKreiraniDokumentDatumVreme { get; set; }
        public long BrojNeposlatihRacuna { get; set; }
        public DateTime? NajranijiDatumNeposlatihRacuna { get; set; }

        public string TaxCoreEnvironment { get; set; }
        public string TaxCoreAPIURL { get; set; }

        public bool AlbenoPFRLicense { get; set; }
        public string MacAddress { get; set; }
        public string ProductRevision { get; set; }

        /// <summary>
        /// Seven hardware identifiers kept as strings; none is checked or combined here.
        /// </summary>
        public string ProcessorId { get; set; }
        public string MotherboardId { get; set; }
        public string DiskId { get; set; }
        public string MachineGuid { get; set; }
        public string Uuid { get; set; }
        public string WinProductId { get; set; }
        public string MemoryId { get; set; }

        /// <summary>
        /// IsActiveVSDC is nullable, giving three states: true, false or not set.
        /// </summary>
        public bool? IsActiveVSDC { get; set; }
        public string SerialNumberVSDC { get; set; }
        /// <summary>
        /// Despite its verb-like name this is a property holding a count, defaulting to 0.
        /// </summary>
        public long GetTotalNumberOfFiscalisedDocuments { get; set; }
    }
}
