/*
 * Gathers status, secure-element, certificate-owner, limit and version details into one flat
 * object, grouped by regions. Every member is a plain auto-property with no logic, so values are
 * filled and read by outside code. Nullable dates allow a value to stay unset.
 */
using System;
using System.Collections.Generic;

namespace SYVEREL.Common
{
    public class LPFRInfoForESIR
    {
        #region LPFR

        public string LPFRStatus { get; set; }

        #endregion LPFR

        #region Secure element

        public string CardReaderName { get; set; }
        /// <summary>
        /// These three flags default to false until they are set.
        /// </summary>
        public bool SEPresent { get; set; }
        public bool LPFRInitialised { get; set; }
        public bool PinEntered { get; set; }

        // "Broj neposlatih dokumenata" - number of unsent invoices
        public int NumberOfUnsentDocuments { get; set; }

        // Iscek vazenja sertifikata
        public DateTime? SeExpireDate { get; set; }

        #endregion Secure element

        #region Info about certificate owner

        public string Uid { get; set; }
        public string BusinessName { get; set; }
        public string LocationName { get; set; }
        public string Tin { get; set; }
        public string Address { get; set; }
        public string District { get; set; }

        #endregion Info about certificate owner

        #region Limits and last invoice

        /// <summary>
        /// Both limits default to 0 when unset; they are not nullable, so an unset value cannot be
        /// told apart from a real zero.
        /// </summary>
        public decimal TotalLimit { get; set; }
        public decimal CurrentLimit { get; set; }

        public string TaxCoreEnvironment { get; set; }
        public string LastInvoiceNumber { get; set; }

        #endregion Limits and last invoice

        #region Secure element versions

        /// <summary>
        /// Starts as null, not as an empty list, so check for null before iterating.
        /// </summary>
        public List<string> WebSiteAddresses { get; set; }

        #endregion Secure element versions

        #region Environment and versions

        public string SoftwareVersion { get; set; }
        public string SerialNumber { get; set; }
        public DateTime? LicenceActivated { get; set; }
        public string UserDeviceName { get; set; }
        public DateTime? RestartSchedule { get; set; }

        public DateTime? RestartComputerSchedule { get; set; }

        #endregion Environment and versions

        /// <summary>
        /// CertificateCheck is free text with no format fixed by this class.
        /// </summary>
        public string CertificateCheck { get; set; }

        // Earliest fiscalisation date and time of unsent documents
        public DateTime? EarliestFiscalisationDateOfUnsentDocuments { get; set; }
    }
}
