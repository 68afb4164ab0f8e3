/*
 * Immutable request object handed to fiscalization, built from raw fields or copied from another
 * IInvoiceFiscalizationRequestParameters with some values replaced. Every constructor ends with
 * SetFooter, which, unless the invoice number already equals the configured "Verzija" value, moves
 * the caller's invoice number into ClientReferentInvoiceNumberFooter and puts the configured value
 * in InvoiceNumber. A copy made from a request built here therefore sees an already-processed
 * source and keeps its footer. Only Language and NonFiscalText can change after construction.
 */
using System;
using System.Collections.Generic;
using Albeno.Fiscal.Srb;
using Newtonsoft.Json;
using static Albeno.Fiscal.Srb.InvoiceFiscalizationRequest;

namespace ESIR_API
{
    public class InvoiceFiscalizationRequestAll : IInvoiceFiscalizationRequestParameters
    {
        private string buyerCostCenterId;
        private string buyerId;
        private DateTime? dateAndTimeOfIssue;
        private string invoiceNumber;
        private string referentDocumentNumber;
        private TransactionTypeEnum? transactionType;
        private InvoiceTypeEnum? invoiceType;
        private DateTime? referentDocumentDt;

        /// <summary>
        /// Every constructor takes the request id explicitly, so a copy never inherits the source's
        /// id.
        /// </summary>
        private Guid requestId;

        /// <summary>
        /// Not an argument of the field-list constructors: it is filled only by SetFooter or copied
        /// from a source request.
        /// </summary>
        private string clientReferentInvoiceNumberFooter;
        private string cashier;
        /// <summary>
        /// Stays false except in the two copy constructors that take a reduceTax argument;
        /// SetFooter never touches it.
        /// </summary>
        private bool reduceTax;
        /// <summary>
        /// The three advance amounts stay null for ordinary sales; only the full constructor and
        /// the copy constructors set them.
        /// </summary>
        private decimal? payedInAdvanced = null;
        private decimal? vatInAdvanced = null;
        private decimal? toBpayed = null;

        public InvoiceFiscalizationRequestAll(
                string buyerCostCenterId,
                string buyerId,
                DateTime? dateAndTimeOfIssue,
                string invoiceNumber,
                InvoiceTypeEnum? invoiceType,
                TransactionTypeEnum? transactionType,
                string referentDocumentNumber,
                DateTime? referentDocumentDt,
                Guid requestId,
                string cashier,
                decimal? payedInAdvanced,
                decimal? vatInAdvanced,
                decimal? toBpayed)
        {
            this.buyerCostCenterId = buyerCostCenterId;
            this.buyerId = buyerId;
            this.dateAndTimeOfIssue = dateAndTimeOfIssue;
            this.invoiceNumber = invoiceNumber;
            this.invoiceType = invoiceType;
            this.transactionType = transactionType;
            this.referentDocumentNumber = referentDocumentNumber;
            this.referentDocumentDt = referentDocumentDt;
            this.requestId = requestId;
            this.cashier = cashier;

            this.payedInAdvanced = payedInAdvanced;
            this.vatInAdvanced = vatInAdvanced;
            this.toBpayed = toBpayed;

            // Example: with the configured value "V1" and invoiceNumber "123", InvoiceNumber
            // becomes "V1" and ClientReferentInvoiceNumberFooter "123"; had the caller passed
            // "V1", both stay as given and the footer remains null.
            SetFooter(this);
        }

        /// <summary>
        /// A request with no advance amounts, as the till builds sales, refunds and journal copies.
        /// </summary>
        public InvoiceFiscalizationRequestAll(string buyerCostCenterId, string buyerId, DateTime? dateAndTimeOfIssue, string invoiceNumber,
            InvoiceTypeEnum? invoiceType, TransactionTypeEnum? transactionType, string referentDocumentNumber, DateTime? referentDocumentDt,
            Guid requestId, string cashier)
            : this(buyerCostCenterId, buyerId, dateAndTimeOfIssue, invoiceNumber, invoiceType, transactionType, referentDocumentNumber,
                  referentDocumentDt, requestId, cashier, null, null, null)
        {
        }

        /// <summary>
        /// Copies a request while replacing its invoice type, id and reduce-tax flag; the invoice
        /// number and footer come from the source, so for a source built here SetFooter returns
        /// early and the footer is kept.
        /// </summary>
        public InvoiceFiscalizationRequestAll(IInvoiceFiscalizationRequestParameters requestParametersCopy, InvoiceTypeEnum? invoiceType,
            Guid requestId, bool reduceTax)
        {
            this.buyerCostCenterId = requestParametersCopy.BuyerCostCenterId;
            this.buyerId = requestParametersCopy.BuyerId;
            this.dateAndTimeOfIssue = requestParametersCopy.DateAndTimeOfIssue;
            this.invoiceNumber = requestParametersCopy.InvoiceNumber;
            this.invoiceType = invoiceType;
            this.transactionType = requestParametersCopy.TransactionType;
            this.referentDocumentNumber = requestParametersCopy.ReferentDocumentNumber;
            this.referentDocumentDt = requestParametersCopy.ReferentDocumentDt;
            this.requestId = requestId;
            this.clientReferentInvoiceNumberFooter = requestParametersCopy.ClientReferentInvoiceNumberFooter;
            this.cashier = requestParametersCopy.Cashier;

            this.payedInAdvanced = requestParametersCopy.PayedInAdvanced;
            this.vatInAdvanced = requestParametersCopy.VatInAdvanced;
            this.toBpayed = requestParametersCopy.ToBpayed;
            // SetInvoiceFiscalizationRequest never assigns Language, so the value copied here
            // survives SetFooter.
            this.Language = requestParametersCopy.Language;
            this.reduceTax = reduceTax;

            SetFooter(this);
        }
        
        /// <summary>
        /// Like the previous copy, but with a new referent document number and date instead of a
        /// reduce-tax flag, which stays false.
        /// </summary>
        public InvoiceFiscalizationRequestAll(IInvoiceFiscalizationRequestParameters requestParametersCopy, InvoiceTypeEnum? invoiceType,
            Guid requestId, string referentDocumentNumber, DateTime? referentDocumentDt)
        {
            this.buyerCostCenterId = requestParametersCopy.BuyerCostCenterId;
            this.buyerId = requestParametersCopy.BuyerId;
            this.dateAndTimeOfIssue = requestParametersCopy.DateAndTimeOfIssue;
            this.invoiceNumber = requestParametersCopy.InvoiceNumber;
            this.invoiceType = invoiceType;
            this.transactionType = requestParametersCopy.TransactionType;
            this.referentDocumentNumber = referentDocumentNumber;
            this.referentDocumentDt = referentDocumentDt;
            this.requestId = requestId;
            this.clientReferentInvoiceNumberFooter = requestParametersCopy.ClientReferentInvoiceNumberFooter;
            this.cashier = requestParametersCopy.Cashier;

            this.payedInAdvanced = requestParametersCopy.PayedInAdvanced;
            this.vatInAdvanced = requestParametersCopy.VatInAdvanced;
            this.toBpayed = requestParametersCopy.ToBpayed;
            this.Language = requestParametersCopy.Language;

            SetFooter(this);
        }

        /// <summary>
        /// Minimal request: buyer, issue date, referent document and advance amounts are all null,
        /// and the footer is set only by SetFooter.
        /// </summary>
        public InvoiceFiscalizationRequestAll(string invoiceNumber, InvoiceTypeEnum? invoiceType, TransactionTypeEnum? transactionType,
            Guid requestId, string cashier)
        {
            this.buyerCostCenterId = null;
            this.buyerId = null;
            this.dateAndTimeOfIssue = null;
            this.invoiceNumber = invoiceNumber;
            this.invoiceType = invoiceType;
            this.transactionType = transactionType;
            this.referentDocumentNumber = null;
            this.referentDocumentDt = null;
            this.requestId = requestId;

            this.payedInAdvanced = null;
            this.vatInAdvanced = null;
            this.toBpayed = null;
            this.cashier = cashier;

            SetFooter(this);
        }

        /// <summary>
        /// SetFooter calls this with the object itself as source, so apart from the two
        /// invoice-number lines each assignment rewrites a field with its own value; InvoiceType is
        /// read back from the object, keeping the type a copy constructor chose.
        /// </summary>
        private void SetInvoiceFiscalizationRequest(IInvoiceFiscalizationRequestParameters requestParametersCopy)
        {
            this.buyerCostCenterId = requestParametersCopy.BuyerCostCenterId;
            this.buyerId = requestParametersCopy.BuyerId;
            this.dateAndTimeOfIssue = requestParametersCopy.DateAndTimeOfIssue;
            // Order matters: the current invoice number must be saved into the footer before the
            // next line overwrites it with the configured value.
            this.clientReferentInvoiceNumberFooter = requestParametersCopy.InvoiceNumber;
            this.invoiceNumber = Configuration.AttributesDictionary["Verzija"];
            this.invoiceType = requestParametersCopy.InvoiceType;
            this.transactionType = requestParametersCopy.TransactionType;
            this.referentDocumentNumber = requestParametersCopy.ReferentDocumentNumber;
            this.referentDocumentDt = requestParametersCopy.ReferentDocumentDt;
            this.requestId = requestParametersCopy.RequestId;
            this.cashier = requestParametersCopy.Cashier;

            this.payedInAdvanced = requestParametersCopy.PayedInAdvanced;
            this.vatInAdvanced = requestParametersCopy.VatInAdvanced;
            this.toBpayed = requestParametersCopy.ToBpayed;
        }

        /// <summary>
        /// Once InvoiceNumber equals the configured value a second call changes nothing, which
        /// keeps a footer copied from a processed source; if a source's invoice number differs, its
        /// copied footer is replaced by that number.
        /// </summary>
        private void SetFooter(IInvoiceFiscalizationRequestParameters requestParametersCopy)
        {
            if (Configuration.AttributesDictionary["Verzija"] == requestParametersCopy.InvoiceNumber)
                return;

            SetInvoiceFiscalizationRequest(requestParametersCopy);
        }

        /// <summary>
        /// Copies a request but substitutes the buyer identifiers, request id and reduce-tax flag;
        /// unlike the first copy constructor, the invoice type comes from the source.
        /// </summary>
        public InvoiceFiscalizationRequestAll(IInvoiceFiscalizationRequestParameters requestParametersCopy, 
            string buyerCostCenterId, string buyerId, Guid requestId, bool reduceTax)
        {
            this.buyerCostCenterId = buyerCostCenterId;
            this.buyerId = buyerId;
            this.requestId = requestId;

            this.dateAndTimeOfIssue = requestParametersCopy.DateAndTimeOfIssue;
            this.invoiceNumber = requestParametersCopy.InvoiceNumber;
            this.invoiceType = requestParametersCopy.InvoiceType;
            this.transactionType = requestParametersCopy.TransactionType;
            this.referentDocumentNumber = requestParametersCopy.ReferentDocumentNumber;
            this.referentDocumentDt = requestParametersCopy.ReferentDocumentDt;
            this.clientReferentInvoiceNumberFooter = requestParametersCopy.ClientReferentInvoiceNumberFooter;
            this.cashier = requestParametersCopy.Cashier;

            this.payedInAdvanced = requestParametersCopy.PayedInAdvanced;
            this.vatInAdvanced = requestParametersCopy.VatInAdvanced;
            this.toBpayed = requestParametersCopy.ToBpayed;
            this.Language = requestParametersCopy.Language;
            this.reduceTax = reduceTax;

            SetFooter(this);
        }

        public string BuyerCostCenterId
        {
            get { return this.buyerCostCenterId; }
        }

        public string BuyerId
        {
            get { return this.buyerId; }
        }

        public DateTime? DateAndTimeOfIssue
        {
            get { return this.dateAndTimeOfIssue; }
        }

        /// <summary>
        /// After SetFooter has done its swap this holds the configured value, and the caller's
        /// number is read from ClientReferentInvoiceNumberFooter.
        /// </summary>
        public string InvoiceNumber
        {
            get { return this.invoiceNumber; }
        }

        public InvoiceTypeEnum? InvoiceType
        {
            get { return this.invoiceType; }
        }

        public DateTime? ReferentDocumentDt
        {
            get { return this.referentDocumentDt; }
        }

        public string ReferentDocumentNumber
        {
            get { return this.referentDocumentNumber; }
        }

        public TransactionTypeEnum? TransactionType
        {
            get { return this.transactionType; }
        }

        public Guid RequestId
        {
            get { return this.requestId; }
        }

        public decimal? PayedInAdvanced
        {
            get { return this.payedInAdvanced; }
        }

        public decimal? VatInAdvanced
        {
            get { return this.vatInAdvanced; }
        }

        public decimal? ToBpayed
        {
            get { return this.toBpayed; }
        }

        /// <summary>
        /// Holds the invoice number the caller supplied whenever SetFooter replaced it; null when
        /// the caller's number already equalled the configured value and no source supplied a
        /// footer.
        /// </summary>
        public string ClientReferentInvoiceNumberFooter
        {
            get { return clientReferentInvoiceNumberFooter; }
        }

        public string Cashier
        {
            get { return cashier; }
        }

        /// <summary>
        /// Settable after construction and copied by the three copy constructors; the field-list
        /// constructors leave it null.
        /// </summary>
        public string Language { get; set; }

        public bool ReduceTax
        {
            get { return reduceTax; }
        }

        /// <summary>
        /// No constructor sets it, so it is null until assigned, and copies do not carry it over.
        /// </summary>
        public IList<string> NonFiscalText { get; set; }
    }
}
