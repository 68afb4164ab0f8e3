using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The advances closed on one receipt (AdvanceFiscalManagerRs): what was paid in advance and its
    /// VAT, what is left to pay, the last advance document voided for it (number and time, the
    /// receipt's reference document) and the ids of the advance documents for the server.
    /// </summary>
    internal class AdvanceFiscal
    {
        private readonly decimal payedInAdvanced;
        private readonly decimal vatInAdvanced;
        private readonly decimal toBePayed;
        private readonly string referenceDoc;
        private readonly DateTime referenceDateTime;
        private readonly string idDocumentsParameter;

        internal AdvanceFiscal(decimal payedInAdvanced, decimal vatInAdvanced, decimal toBePayed, string referenceDoc, DateTime referenceDateTime, string idDocumentsParameter)
        {
            this.payedInAdvanced = payedInAdvanced;
            this.vatInAdvanced = vatInAdvanced;
            this.toBePayed = toBePayed;
            this.referenceDoc = referenceDoc;
            this.referenceDateTime = referenceDateTime;
            this.idDocumentsParameter = idDocumentsParameter;
        }

        public decimal PayedInAdvanced { get { return payedInAdvanced; } }

        public decimal VatInAdvanced { get { return vatInAdvanced; } }

        public decimal ToBePayed { get { return toBePayed; } }

        public string ReferenceDoc { get { return referenceDoc; } }

        public DateTime ReferenceDateTime { get { return referenceDateTime; } }

        /// <summary>
        /// The advance documents' ids as the server's request takes them (AdvanceCollection).
        /// </summary>
        public string GetIdDocumentsParameter { get { return idDocumentsParameter; } }
    }
}
