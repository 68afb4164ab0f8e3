/*
 * Carries the parameters of one invoice fiscalization request behind
 * IInvoiceFiscalizationRequestParameters. A request can be built from loose values or copied from
 * another request with a few fields replaced. Every constructor ends with SetFooter on the new
 * object. Unless the invoice number already equals the configured Verzija attribute, SetFooter
 * moves the given number into ClientReferentInvoiceNumberFooter and replaces InvoiceNumber with
 * that Verzija value. Copying a request built this way keeps its footer, because its number
 * already matches. Language is the only value that can change after construction.
 */
using System;
using Albeno.Fiscal.Srb;

namespace ESIR_API
{
    public class InvoiceFiscalizationRequestAll : IInvoiceFiscalizationRequestParameters
    {
        private string _buyerCostCenterId;

        private string _buyerId;

        private DateTime? _dateAndTimeOfIssue;

        private string _invoiceNumber;

        private string _referentDocumentNumber;

        private InvoiceFiscalizationRequest.TransactionTypeEnum? _transactionType;

        private InvoiceFiscalizationRequest.InvoiceTypeEnum? _invoiceType;

        private DateTime? _referentDocumentDt;

        private Guid _requestId;

        /// <summary>
        /// Only the copying constructors fill this directly; the others get it only through the
        /// swap in SetInvoiceFiscalizationRequest.
        /// </summary>
        private string _clientReferentInvoiceNumberFooter;

        private string _cashier;

        /// <summary>
        /// The three advance and remaining amounts stay null when not supplied, which differs from
        /// a zero amount.
        /// </summary>
        private decimal? _payedInAdvanced = null;

        private decimal? _vatInAdvanced = null;

        private decimal? _toBpayed = null;

        private string _language;

        /// <summary>
        /// Only the constructors that take a reduceTax flag set it; the others leave it false.
        /// </summary>
        private bool _reduceTax=false;


        /// <summary>
        /// Builds a request from loose values. Footer, Language and ReduceTax are not parameters:
        /// the footer comes only from SetFooter, Language stays null and ReduceTax stays false.
        /// </summary>
        public InvoiceFiscalizationRequestAll(string buyerCostCenterId, string buyerId, DateTime? dateAndTimeOfIssue,
            string invoiceNumber, InvoiceFiscalizationRequest.InvoiceTypeEnum? invoiceType,
            InvoiceFiscalizationRequest.TransactionTypeEnum? transactionType,
            string referentDocumentNumber, DateTime? referentDocumentDt, Guid requestId,string cashier, decimal? payedInAdvanced, decimal? vatInAdvanced, decimal? toBpayed)
        {
            _buyerCostCenterId = buyerCostCenterId;
            _buyerId = buyerId;
            _dateAndTimeOfIssue = dateAndTimeOfIssue;
            _invoiceNumber = invoiceNumber;
            _invoiceType = invoiceType;
            _transactionType = transactionType;
            _referentDocumentNumber = referentDocumentNumber;
            _referentDocumentDt = referentDocumentDt;
            _requestId = requestId;
            _cashier = cashier;
            _payedInAdvanced = payedInAdvanced;
            _vatInAdvanced = vatInAdvanced;
            _toBpayed = toBpayed;
            SetFooter(this);
        }

        /// <summary>
        /// Copies a request but replaces the invoice type, request id and reduce-tax flag;
        /// Language, the footer and the referent document fields come from the source.
        /// </summary>
        public InvoiceFiscalizationRequestAll(IInvoiceFiscalizationRequestParameters requestParametersCopy, 
            InvoiceFiscalizationRequest.InvoiceTypeEnum? invoiceType,
            Guid requestId, bool reduceTax)
        {
            _buyerCostCenterId = requestParametersCopy.BuyerCostCenterId;
            _buyerId = requestParametersCopy.BuyerId;
            _dateAndTimeOfIssue = requestParametersCopy.DateAndTimeOfIssue;
            _invoiceNumber = requestParametersCopy.InvoiceNumber;
            _invoiceType = invoiceType;
            _transactionType = requestParametersCopy.TransactionType;
            _referentDocumentNumber = requestParametersCopy.ReferentDocumentNumber;
            _referentDocumentDt = requestParametersCopy.ReferentDocumentDt;
            _requestId = requestId;
            _clientReferentInvoiceNumberFooter = requestParametersCopy.ClientReferentInvoiceNumberFooter;
            _cashier = requestParametersCopy.Cashier;
            _payedInAdvanced = requestParametersCopy.PayedInAdvanced;
            _vatInAdvanced = requestParametersCopy.VatInAdvanced;
            _toBpayed = requestParametersCopy.ToBpayed;
            Language = requestParametersCopy.Language;
            _reduceTax = reduceTax;
            SetFooter(this);
        }

        /// <summary>
        /// Copies a request but replaces the invoice type, request id, and referent document number
        /// and date; ReduceTax is not copied and stays false.
        /// </summary>
        public InvoiceFiscalizationRequestAll(IInvoiceFiscalizationRequestParameters requestParametersCopy,
           InvoiceFiscalizationRequest.InvoiceTypeEnum? invoiceType,
           Guid requestId, string referentDocumentNumber, DateTime? referentDocumentDt)
        {
            _buyerCostCenterId = requestParametersCopy.BuyerCostCenterId;
            _buyerId = requestParametersCopy.BuyerId;
            _dateAndTimeOfIssue = requestParametersCopy.DateAndTimeOfIssue;
            _invoiceNumber = requestParametersCopy.InvoiceNumber;
            _invoiceType = invoiceType;
            _transactionType = requestParametersCopy.TransactionType;
            _referentDocumentNumber = referentDocumentNumber;
            _referentDocumentDt = referentDocumentDt;
            _requestId = requestId;
            _clientReferentInvoiceNumberFooter = requestParametersCopy.ClientReferentInvoiceNumberFooter;
            _cashier = requestParametersCopy.Cashier;
            _payedInAdvanced = requestParametersCopy.PayedInAdvanced;
            _vatInAdvanced = requestParametersCopy.VatInAdvanced;
            _toBpayed = requestParametersCopy.ToBpayed;
            Language = requestParametersCopy.Language;
            SetFooter(this);
        }
        /// <summary>
        /// Builds a minimal request from number, types, request id and cashier. Buyer fields,
        /// dates, referent fields and amounts are null, Language is null and ReduceTax is false.
        /// </summary>
        public InvoiceFiscalizationRequestAll(string invoiceNumber,InvoiceFiscalizationRequest.InvoiceTypeEnum? invoiceType,
            InvoiceFiscalizationRequest.TransactionTypeEnum? transactionType, Guid requestId, string cashier)
        {
            _buyerCostCenterId = null;
            _buyerId = null;
            _dateAndTimeOfIssue = null;
            _invoiceNumber = invoiceNumber;
            _invoiceType = invoiceType;
            _transactionType = transactionType;
            _referentDocumentNumber = null;
            _referentDocumentDt = null;
            _requestId = requestId;
            _payedInAdvanced = null;
            _vatInAdvanced = null;
            _toBpayed = null;
            _cashier = cashier;
            SetFooter(this);
        }

        /// <summary>
        /// Called only with this object, so most assignments copy a field onto itself and change
        /// nothing; the effect comes from the footer and invoice number lines. For example, a
        /// request built with invoice number "123" ends with footer "123" and InvoiceNumber equal
        /// to Verzija.
        /// </summary>
        private void SetInvoiceFiscalizationRequest(IInvoiceFiscalizationRequestParameters requestParametersCopy)
        {
            _buyerCostCenterId = requestParametersCopy.BuyerCostCenterId;
            _buyerId = requestParametersCopy.BuyerId;
            _dateAndTimeOfIssue = requestParametersCopy.DateAndTimeOfIssue;
            // Must run before the next line: the source is this object, so reading InvoiceNumber
            // after the overwrite would store the Verzija value as the footer.
            _clientReferentInvoiceNumberFooter = requestParametersCopy.InvoiceNumber;
            _invoiceNumber = Configuration.AttributesDictionary["Verzija"];
            _invoiceType = requestParametersCopy.InvoiceType;
            _transactionType = requestParametersCopy.TransactionType;
            _referentDocumentNumber = requestParametersCopy.ReferentDocumentNumber;
            _referentDocumentDt = requestParametersCopy.ReferentDocumentDt;
            _requestId = requestParametersCopy.RequestId;
            _cashier = requestParametersCopy.Cashier;
            _payedInAdvanced = requestParametersCopy.PayedInAdvanced;
            _vatInAdvanced = requestParametersCopy.VatInAdvanced;
            _toBpayed = requestParametersCopy.ToBpayed;
        }

        /// <summary>
        /// Makes the swap happen once. A request whose invoice number already equals Verzija, such
        /// as a copy of a built request, keeps its number and footer. Any other number, null
        /// included, goes through the swap.
        /// </summary>
        private void SetFooter(IInvoiceFiscalizationRequestParameters requestParametersCopy)
        {
            if (Configuration.AttributesDictionary["Verzija"] == requestParametersCopy.InvoiceNumber)
                return;

            SetInvoiceFiscalizationRequest(requestParametersCopy);
        }

        public InvoiceFiscalizationRequestAll(IInvoiceFiscalizationRequestParameters requestParametersCopy, string buyerCostCenterId, string buyerId,
           Guid requestId, bool reduceTax)
        {
            _buyerCostCenterId = buyerCostCenterId;
            _buyerId = buyerId;
            _requestId = requestId;
            _dateAndTimeOfIssue = requestParametersCopy.DateAndTimeOfIssue;
            _invoiceNumber = requestParametersCopy.InvoiceNumber;
            _invoiceType = requestParametersCopy.InvoiceType;
            _transactionType = requestParametersCopy.TransactionType;
            _referentDocumentNumber = requestParametersCopy.ReferentDocumentNumber;
            _referentDocumentDt = requestParametersCopy.ReferentDocumentDt;
            _clientReferentInvoiceNumberFooter = requestParametersCopy.ClientReferentInvoiceNumberFooter;
            _cashier = requestParametersCopy.Cashier;
            _payedInAdvanced = requestParametersCopy.PayedInAdvanced;
            _vatInAdvanced = requestParametersCopy.VatInAdvanced;
            _toBpayed = requestParametersCopy.ToBpayed;
            Language = requestParametersCopy.Language;
            _reduceTax = reduceTax;
            SetFooter(this);
        }

        #region Getters

        public string BuyerCostCenterId
        {
            get { return _buyerCostCenterId; }
        }

        public string BuyerId
        {
            get { return _buyerId; }
        }

        public DateTime? DateAndTimeOfIssue
        {
            get { return _dateAndTimeOfIssue; }
        }

        public string InvoiceNumber
        {
            get { return _invoiceNumber; }
        }

        public InvoiceFiscalizationRequest.InvoiceTypeEnum? InvoiceType
        {
            get { return _invoiceType; }
        }

        public DateTime? ReferentDocumentDt
        {
            get { return _referentDocumentDt; }
        }

        public string ReferentDocumentNumber
        {
            get { return _referentDocumentNumber; }
        }

        public InvoiceFiscalizationRequest.TransactionTypeEnum? TransactionType
        {
            get { return _transactionType; }
        }

        public Guid RequestId
        {
            get { return _requestId; }
        }

        public decimal? PayedInAdvanced
        {
            get { return _payedInAdvanced; }
        }

        public decimal? VatInAdvanced
        {
            get { return _vatInAdvanced; }
        }

        public decimal? ToBpayed
        {
            get { return _toBpayed; }
        }

        public string ClientReferentInvoiceNumberFooter
        {
            get { return _clientReferentInvoiceNumberFooter; }
        }
        public string Cashier
        {
            get { return _cashier; }
        }

        /// <summary>
        /// The one settable property; the copying constructors copy it, and the others leave it
        /// null until a caller sets it.
        /// </summary>
        public string Language
        {
            get => _language;
            set => _language = value;
        }


        public bool ReduceTax
        {
            get { return _reduceTax; }
        }

        #endregion


    }
}
