/*
 * Immutable result of one invoice fiscalization: all ten values are set once in the constructor
 * and exposed through getters only. With opt-in member serialization, only RequestId,
 * InvoiceNumber, ReferenceInvoiceNumber and ReferenceDateTime reach JSON; the journal, payload,
 * verification data and extension stay out.
 */
using System;
using Newtonsoft.Json;

namespace ESIR_API
{
    /// <summary>
    /// Convert InvoiceResponse object ==> Json
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class InvoiceResponse : IInvoiceResponse
    {
        /// <summary>
        /// Receipt text; Configuration prints it through the slip generator or hands it to the
        /// journal handler.
        /// </summary>
        private string journal;

        private string payLoadJSon;

        private Guid requestId;

        private string verificationUrl;

        /// <summary>
        /// Passed with the journal to the slip generator when a receipt is printed.
        /// </summary>
        private bool signature;

        private string invoiceNumber;

        private string verificationQRCode;

        /// <summary>
        /// Copied, together with referenceDateTime, into the Copy request that follows a refund in
        /// Configuration.
        /// </summary>
        private string referenceInvoiceNumber;

        private DateTime referenceDateTime;

        private string invoiceExtension;

        public InvoiceResponse(string journal,
                               string payLoadJSon,
                               Guid    requestId,
                               string verificationUrl,
                               bool signature,
                               string invoiceNumber,
                               string verificationQRCode,
                               string referenceInvoiceNumber,
                               DateTime referenceDateTime,
                               string invoiceExtension)              
        {
            // The arguments are stored as given; nulls are kept and no value is checked.
            this.journal                  = journal;
            this.payLoadJSon              = payLoadJSon;
            this.requestId                = requestId;
            this.verificationUrl          = verificationUrl;
            this.signature                = signature;
            this.invoiceNumber            = invoiceNumber;
            this.verificationQRCode       = verificationQRCode;
            this.referenceInvoiceNumber   = referenceInvoiceNumber;
            this.referenceDateTime        = referenceDateTime;
            this.invoiceExtension         = invoiceExtension;
        }

        public string Journal { get { return journal; }  }

        public string PayLoadJSon { get { return payLoadJSon; } }

        [JsonProperty]
        public Guid RequestId { get { return requestId; } }

        public string VerificationUrl { get { return verificationUrl; } }

        public bool Signature { get { return signature; } }

        [JsonProperty]
        public string InvoiceNumber { get { return invoiceNumber; } }

        /// <summary>
        /// Excluded from JSON, like every getter without JsonProperty.
        /// </summary>
        public string VerificationQRCode { get { return verificationQRCode; } }
        [JsonProperty]
        public string ReferenceInvoiceNumber { get { return referenceInvoiceNumber; } }
        [JsonProperty]
        public DateTime ReferenceDateTime { get { return referenceDateTime; } }

        public string InvoiceExtension { get { return invoiceExtension; } }
    }
}
