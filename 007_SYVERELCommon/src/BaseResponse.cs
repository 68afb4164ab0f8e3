/*
 * Holds the status and payload types returned by the program's HTTP and secure-element calls. Each
 * HTTP-style response carries an httpStatusCode and an errorMessage marked JsonIgnore. These stay
 * out of JSON and keep their defaults after deserialization until code assigns them. IsOK and
 * ToString apply one rule: status OK plus a blank errorMessage means success. Secure-element
 * responses use the sw1/sw2 status bytes instead. The remaining classes are plain request and
 * response shapes, several of which inherit the status fields by deriving from BaseResponse.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;

namespace SYVEREL.Common
{
    /// <summary>
    /// Response from HTTP protocol protocol. 
    /// </summary>
    public class BaseResponse
    {
        /// <summary>
        /// Null, empty or whitespace all count as no error; any other text makes IsOK false even
        /// with HTTP 200.
        /// </summary>
        [JsonIgnore]
        public string errorMessage { get; set; }

        /// <summary>
        /// Defaults to 0, which is not HttpStatusCode.OK (200), so a response nobody filled in
        /// reports IsOK false.
        /// </summary>
        [JsonIgnore]
        public HttpStatusCode httpStatusCode { get; set; }

        /// <summary>
        /// Virtual so derived responses can add their own failure conditions.
        /// </summary>
        [JsonIgnore]
        public virtual bool IsOK
        {
            get
            {
                if ((httpStatusCode != HttpStatusCode.OK) || (!string.IsNullOrWhiteSpace(errorMessage)))
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Example: status 404 with errorMessage "timeout" gives "HttpStatusCode:NotFound
        /// Greska:timeout", since the enum formats by name; a successful response gives a fixed
        /// text with no status in it.
        /// </summary>
        public override string ToString()
        {
            if ((httpStatusCode != HttpStatusCode.OK) || (!string.IsNullOrWhiteSpace(errorMessage)))
                return string.Format("HttpStatusCode:{0} Greska:{1}", httpStatusCode, errorMessage);
            else
                return string.Format("Uspesno izvrseno.");
        }

    }

    /// <summary>
    /// Response from HTTP protocol.
    /// </summary>
    public class BaseResponse<T>
    {
        /// <summary>
        /// data is JsonIgnore too, so deserializing this class never fills it; it holds whatever
        /// the caller assigns.
        /// </summary>
        [JsonIgnore]
        public T data { get; set; }

        [JsonIgnore]
        public string errorMessage { get; set; }

        [JsonIgnore]
        public HttpStatusCode httpStatusCode { get; set; }

        /// <summary>
        /// Same success rule as the non-generic BaseResponse; data is not checked, so a null data
        /// can still be OK.
        /// </summary>
        [JsonIgnore]
        public virtual bool IsOK
        {
            get
            {
                if ((httpStatusCode != HttpStatusCode.OK) || (!string.IsNullOrWhiteSpace(errorMessage)))
                    return false;
                else
                    return true;
            }
        }

        public override string ToString()
        {
            if ((httpStatusCode != HttpStatusCode.OK) || (!string.IsNullOrWhiteSpace(errorMessage)))
                return string.Format("HttpStatusCode:{0} Greska:{1}", httpStatusCode, errorMessage);
            else
                return string.Format("Uspesno izvrseno.");
        }

    }

    /// <summary>
    /// Response from HTTP protocol.
    /// </summary>
    public class BaseResponse<T1, T2>
    {
        /// <summary>
        /// Like BaseResponse&lt;T&gt; but carrying two independent results, both excluded from
        /// JSON.
        /// </summary>
        [JsonIgnore]
        public T1 data1 { get; set; }

        [JsonIgnore]
        public T2 data2 { get; set; }

        [JsonIgnore]
        public string errorMessage { get; set; }

        [JsonIgnore]
        public HttpStatusCode httpStatusCode { get; set; }

        [JsonIgnore]
        public virtual bool IsOK
        {
            get
            {
                if ((httpStatusCode != HttpStatusCode.OK) || (!string.IsNullOrWhiteSpace(errorMessage)))
                    return false;
                else
                    return true;
            }
        }

        public override string ToString()
        {
            if ((httpStatusCode != HttpStatusCode.OK) || (!string.IsNullOrWhiteSpace(errorMessage)))
                return string.Format("HttpStatusCode:{0} Greska:{1}", httpStatusCode, errorMessage);
            else
                return string.Format("Uspesno izvrseno.");
        }

    }

    /// <summary>
    /// Response from HTTP protocol.
    /// </summary>
    public class BaseResponse<T1, T2, T3>
    {
        /// <summary>
        /// Three-result variant; data1 to data3 are likewise set only by code, never by JSON.
        /// </summary>
        [JsonIgnore]
        public T1 data1 { get; set; }

        [JsonIgnore]
        public T2 data2 { get; set; }

        [JsonIgnore]
        public T3 data3 { get; set; }

        [JsonIgnore]
        public string errorMessage { get; set; }

        [JsonIgnore]
        public HttpStatusCode httpStatusCode { get; set; }

        [JsonIgnore]
        public virtual bool IsOK
        {
            get
            {
                if ((httpStatusCode != HttpStatusCode.OK) || (!string.IsNullOrWhiteSpace(errorMessage)))
                    return false;
                else
                    return true;
            }
        }

        public override string ToString()
        {
            if ((httpStatusCode != HttpStatusCode.OK) || (!string.IsNullOrWhiteSpace(errorMessage)))
                return string.Format("HttpStatusCode:{0} Greska:{1}", httpStatusCode, errorMessage);
            else
                return string.Format("Uspesno izvrseno.");
        }

    }

    /// <summary>
    /// Response from secure element and data.
    /// </summary>
    public class BaseSecureElementResponse
    {
        /// <summary>
        /// Any non-blank text fails IsOK even when the status bytes report success.
        /// </summary>
        [JsonIgnore]
        public string errorMessage { get; set; }

        /// <summary>
        /// First status byte of the card reply; both bytes default to 0, so an unfilled response is
        /// not OK.
        /// </summary>
        [JsonIgnore]
        public byte sw1 { get; set; }

        [JsonIgnore]
        public byte sw2 { get; set; }

        [JsonIgnore]
        public virtual bool IsOK
        {
            get
            {
                // Success needs exactly the smart-card status word 90 00 and a blank errorMessage;
                // for example sw1 0x6A with sw2 0x82 fails.
                if ((sw1 != 0x90) || (sw2 != 0x00) || (!string.IsNullOrWhiteSpace(errorMessage)) )
                    return false;
                else
                    return true;
            }
        }

        /// <summary>
        /// Both bytes print as two uppercase hex digits (0x90 becomes "90"), followed by the text
        /// from SECodeExplanation; errorMessage is appended only when non-blank, and unlike the
        /// HTTP classes the bytes appear on success too.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrWhiteSpace(errorMessage))
                return string.Format("SW1:{0} SW2:{1} Opis:{2} Greska:{3}", sw1.ToString("X2"), sw2.ToString("X2"), this.SECodeExplanation(), errorMessage);
            else
                return string.Format("SW1:{0} SW2:{1} Opis:{2}", sw1.ToString("X2"), sw2.ToString("X2"), this.SECodeExplanation());
        }
    }

    /// <summary>
    /// Unlike the BaseResponse classes, errorMessage and httpStatusCode here are not JsonIgnore, so
    /// they go to and from JSON along with token and expiresAt; only IsOK is excluded.
    /// </summary>
    public class RequestAuthenticationTokenResult
    {
        public string token { get; set; }
        public DateTime expiresAt { get; set; }

        public string errorMessage { get; set; }

        public HttpStatusCode httpStatusCode { get; set; }
        [JsonIgnore]
        public virtual bool IsOK
        {
            get
            {
                if ((httpStatusCode != HttpStatusCode.OK) || (!string.IsNullOrWhiteSpace(errorMessage)))
                    return false;
                else
                    return true;
            }
        }
    }

    public class Command
    {
        public Guid commandId { get; set; }
        public CommandsType type { get; set; }
        public string payload { get; set; }
        public string uid { get; set; }
    }

    public class AuditData
    {
        public string key { get; set; }
        public string iv { get; set; }
        public string payload { get; set; }
        public string invoiceNumber { get; set; }
    }

    /// <summary>
    /// status is an int, not StatusEnum, so compare through a cast, e.g. (StatusEnum)status ==
    /// StatusEnum.InvoiceIsVerified; values outside 0 to 6 still deserialize.
    /// </summary>
    public class AuditDataStatus
    {
        public enum StatusEnum
        {
            InvoiceNotVerifiedYet = 0,
            SignatureIsValid = 1,
            SignatureIsInvalid = 2,
            InvoiceInternalDataWasEncryptedInAWrongWay = 3,
            InvoiceIsVerified = 4,
            TaxesOnThisInvoiceWereCalculatedUsingATaxRatesGroupWhichDoesNotExistOrIsObsolete = 5,
            AtTheMomentOfInvoiceSigningTheCertificateWasAlreadyRevoked = 6

        }

        public int status { get; set; }
        /// <summary>
        /// Stays null when the JSON omits the field.
        /// </summary>
        public List<Command> commands { get; set; }
    }

    public class SubmitAuditRequestPayloadRequest
    {
        public string auditRequestPayload { get; set; }
        public long sum { get; set; }   // Suma svih iznosa faktura svedenih na ceo broj izrazen u groszi-ma
        public long limit { get; set; }
    }

    /// <summary>
    /// Derived responses serialize their own properties such as ads, while the inherited status
    /// fields stay out of JSON.
    /// </summary>
    public class SubmitAuditPackageResponse : BaseResponse
    {
        public AuditDataStatus ads { get; set; }
    }

    public class SubmitAuditRequestPayloadResponse : BaseResponse
    {
    }

    public class CalculatedTax
    {
        public int TaxCategoryID { get; set; }
        public decimal TaxCategoryAmount { get; set; }
    }

    public class Invoice
    {
        public InvoiceFiscalizationRequest Request { get; set; }
        public InvoiceFiscalizationResponse Result { get; set; }
    }

    public class CommandResult
    {
        public Guid commandId { get; set; }
        public bool success { get; set; }
        public DateTime dateAndTime { get; set; }
    }

    /// <summary>
    /// Same three properties as CommandResult, so values can be copied member by member between the
    /// two.
    /// </summary>
    public class NotifyCommandProcessedRequest
    {
        public Guid commandId { get; set; }
        public bool success { get; set; }
        public DateTime dateAndTime { get; set; }
    }

    public class NotifyCommandProcessedResponse : BaseResponse
    {
    }

    public class GetInitializationCommandsResponse : BaseResponse
    {
        public List<Command> commands { get; set; }
    }

    public class NotifyOnlineStatusResponse : BaseResponse
    {
        public List<Command> commands { get; set; }
    }


    /// <summary>
    /// data has no JsonIgnore, unlike in BaseResponse&lt;T&gt;, so it takes part in JSON while sw1,
    /// sw2 and errorMessage do not.
    /// </summary>
    public class SE_Response<T>: BaseSecureElementResponse
    {
        public T data { get; set; }
    }

    public class SE_Response : BaseSecureElementResponse {}

    public class SE_ResponseAmountStatus : BaseSecureElementResponse
    {
        public long limit { get; set; }
        public long sum { get; set; }
    }

    /// <summary>
    /// Both dates are nullable, so they stay null unless assigned or present in JSON.
    /// </summary>
    public class SE_ResponseCertParams : BaseSecureElementResponse
    {
        public DateTime? notBefore { get; set; }
        public DateTime? notAfter { get; set; }
        public string uid { get; set; }
    }

    public class AuditRow
    {
        public long Id { get; set; }
        public string AuditPackage { get; set; }
        public long InvoiceNumber { get; set; }
        public string UID { get; set; }
        public long Uploaded { get; set; }
    }

    public class OfflineCommands
    {
        public List<Command> Commands { get; set; }
    }
}
