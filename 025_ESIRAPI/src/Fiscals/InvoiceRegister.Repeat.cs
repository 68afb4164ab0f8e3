/*
 * Collects receipt items and payments, then fiscalizes them as one invoice. Items and payments
 * build up in two lists until CloseFiscalReceipt checks their totals through the injected
 * pre-fiscal control, copies header fields from the request parameters into the shared request
 * object, applies the tax-free rule and sends the request to AlbenoFiscalHelperSrb.SignInvoice. A
 * failed signing falls back to a lookup of the last signed invoice for the same RequestId, and a
 * final failure is turned into Errors by InvoiceErrorCheck. ResetInvoice must run before
 * CloseFiscalReceipt, because the request object is only created in ResetParameters.
 */
namespace ESIR_API.Fiscals
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using ESIR_API.Configurator;
    using ESIR_API.Hosts;
    using ESIR_API.Print;

    using Albeno.Fiscal.Srb;

    using log4net;

    using Newtonsoft.Json;

    using CultureInfo = System.Globalization.CultureInfo;

    /// <summary>
    /// The invoice register.
    /// </summary>
    public class InvoiceRegister : IInvoiceRegister
    {
        /// <summary>
        /// The invoice fiscalization request.
        /// </summary>
        private InvoiceFiscalizationRequest invoiceFiscalizationRequest;

        /// <summary>
        /// The control pre fiscal.
        /// </summary>
        private IInvoiceRegisterControlPreFiscal controlPreFiscal;

        /// <summary>
        /// The host.
        /// </summary>
        private IServer host;

        /// <summary>
        /// The converter.
        /// </summary>
        private IEncodingConverter converter;

        /// <summary>
        /// The payments.
        /// </summary>
        private List<InvoiceFiscalizationRequest.Payment> payments = new List<InvoiceFiscalizationRequest.Payment>();

        /// <summary>
        /// The items.
        /// </summary>
        private List<InvoiceFiscalizationRequest.Item> items = new List<InvoiceFiscalizationRequest.Item>();


        public InvoiceRegister(IServer host, IInvoiceRegisterControlPreFiscal controlPreFiscal)
        {
            this.host = host;
            this.controlPreFiscal = controlPreFiscal;
            // Used only in CloseFiscalReceipt, to convert BuyerId and BuyerCostCenterId before
            // they are placed on the request.
            this.converter = new AsciiConverter(false);
        }

        public void ResetInvoice()
        {
            // Gives a fresh request object and empty lists for the next invoice; without it,
            // CloseFiscalReceipt writes to a null request object.
            this.ResetParameters();
        }

        public Errors RegisterReceiptItem(ITradeItemNameParse tradeItemName, decimal price, decimal off, string tarrif, IGtinParse gtin)
        {
            // Single-unit form that forwards with quantity 1.
            return RegisterReceiptItem(tradeItemName, 1, price, off, tarrif, gtin);
        }

        public Errors RegisterReceiptItem(ITradeItemNameParse tradeItemName, decimal quantity, decimal price, decimal off, string tarrif, IGtinParse gtin)
        {
            // Price is rounded to 2 places and quantity to 3, and the total is then rounded again,
            // e.g. price 1.005 becomes 1.01, quantity 0.3335 becomes 0.334, and 1.01 × 0.334 =
            // 0.33734 gives 0.34.
            decimal unitP = decimal.Round(price, 2, MidpointRounding.AwayFromZero);
            decimal quan = decimal.Round(quantity, 3, MidpointRounding.AwayFromZero);
            decimal totalA = decimal.Round((unitP * quan), 2, MidpointRounding.AwayFromZero); 
            // The tariff string becomes the item's only label. Items are only appended, so
            // registering the same article twice gives two lines, and the method always returns
            // null.
            this.items.Add(
                new InvoiceFiscalizationRequest.Item
                    {
                        name = tradeItemName.NameDisplay(),
                        quantity = quan,
                        unitPrice = unitP,
                        totalAmount = totalA,
                        gtin = gtin.GtinParse(),
                        labels = new List<string>
                                     {
                                         tarrif
                                     }
                    });
            return null;
        }


        public Errors RegisterReceiptItem(List<InvoiceFiscalizationRequest.Item> _items)
        {
            // Stores the caller's list by reference, so a later ResetInvoice clears that same list
            // object.
            this.items = _items;
            return null;
        }

        public Errors RegisterPayment(List<InvoiceFiscalizationRequest.Payment> _payments)
        {
            // Stores the caller's list by reference, so ResetInvoice and the single-payment
            // overload below clear and refill that same list object.
            this.payments = _payments;
            return null;
        }

        public Errors RegisterPayment(InvoiceFiscalizationRequest.PaymentTypeEnum payment, decimal amount)
        {
            // The copy is needed because the grouping query below is deferred and runs only in the
            // foreach after this.payments is cleared; it reads this copy, not the emptied list.
            List<InvoiceFiscalizationRequest.Payment> tempPayments = new List<InvoiceFiscalizationRequest.Payment>();
            foreach (var p in this.payments)
            {
                tempPayments.Add(p);
            }

            tempPayments.Add(new InvoiceFiscalizationRequest.Payment { amount = amount, paymentType = payment });
            
            // Merges payments of the same type into one sum, e.g. Cash 10.00 already present plus
            // a new Cash 5.005 gives one Cash entry of 15.005.
            var dd = (from x in tempPayments group x by new { x.paymentType } into g select new { g.Key.paymentType, amount = g.Sum(y => y.amount) });

            this.payments.Clear();

            foreach (var paymentPaymentType in dd)
            {
                // Each merged sum is rounded to 2 places away from zero (15.005 becomes 15.01),
                // and a null sum counts as 0.
                this.payments.Add(new InvoiceFiscalizationRequest.Payment { paymentType = paymentPaymentType.paymentType, amount = decimal.Round(paymentPaymentType.amount.GetValueOrDefault(), 2, MidpointRounding.AwayFromZero) });
            }



            return null;
        }

        public InvoiceFiscalizationRequest InvoiceFiscalsRequest
        {
            get
            {
                return this.invoiceFiscalizationRequest;
            }
        }



        public List<InvoiceFiscalizationRequest.Item> Items
        {
            get
            {
                return this.items;
            }
        }

        public List<InvoiceFiscalizationRequest.Payment> Payments
        {
            get
            {
                return this.payments;
            }
        }

        /// <summary>
        /// The reset parameters.
        /// </summary>
        private void ResetParameters()
        {
            // The empty initializer leaves every header field at its default until
            // CloseFiscalReceipt fills it.
            this.invoiceFiscalizationRequest = new InvoiceFiscalizationRequest() { };
            this.payments.Clear();
            this.items.Clear();
        }

        public Errors CloseFiscalReceipt(IInvoiceFiscalizationRequestParameters invoiceRequest, ref IInvoiceResponse response, int fkOrgJedinica, short brojKase)
        {
            var zr = Logger.Log;

            zr.Info("CloseFiscalReceipt/controlPreFiscal.ControlPreFiscalTotals");

            // Totals are checked before anything is written to the request, so a rejected close
            // leaves the request and both lists as they were and the caller can correct them and
            // retry.
            Errors y = controlPreFiscal.ControlPreFiscalTotals(items, payments);

            zr.Info("CloseFiscalReceipt/controlPreFiscal.ControlPreFiscalTotals....done");

            if (y != null)
            {
                zr.Info("CloseFiscalReceipt/controlPreFiscal.ControlPreFiscalTotals....errors:" + y.Message);
                return y;
            }
            
            // Computed up front from the request parameters and used only to classify a signing
            // failure in InvoiceErrorCheck.
            ErrorType erType = FiscalizationErrorTypeGenerator.GeErrorType(invoiceRequest);
            this.invoiceFiscalizationRequest.dateAndTimeOfIssue = invoiceRequest.DateAndTimeOfIssue;
            this.invoiceFiscalizationRequest.invoiceType = invoiceRequest.InvoiceType;
            this.invoiceFiscalizationRequest.transactionType = invoiceRequest.TransactionType;
            this.invoiceFiscalizationRequest.cashier = invoiceRequest.Cashier;
            this.invoiceFiscalizationRequest.invoiceNumber = invoiceRequest.InvoiceNumber;
            // True only for a copy of a refund; it is passed to InvoiceResponse.
            bool isWyr = invoiceRequest.TransactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Refund && invoiceRequest.InvoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy;
       
            // Optional buyer fields are set only when present, so after ResetInvoice a missing
            // value keeps the request's default.
            if (invoiceRequest.BuyerId != null)
            {
                this.invoiceFiscalizationRequest.buyerId = this.converter.Convert(invoiceRequest.BuyerId);
            }

            if (invoiceRequest.BuyerCostCenterId != null)
            {
                this.invoiceFiscalizationRequest.buyerCostCenterId = this.converter.Convert(invoiceRequest.BuyerCostCenterId);
            }

            if (invoiceRequest.ReferentDocumentNumber != null)
            {
                this.invoiceFiscalizationRequest.referentDocumentNumber = invoiceRequest.ReferentDocumentNumber;
            }

            if (invoiceRequest.ReferentDocumentDt.HasValue)
            {
                this.invoiceFiscalizationRequest.referentDocumentDT = invoiceRequest.ReferentDocumentDt;
            }

            IFiscalTaxFree tFree = FiscalTaxFreeFactory.Create(
                this.invoiceFiscalizationRequest, invoiceRequest.ReduceTax);
            // ReduceTax takes the list by ref and may replace it, so the request gets this.items
            // only afterwards, on the next line.
            tFree.ReduceTax(ref this.items);
            
            this.invoiceFiscalizationRequest.items = this.items;
            this.invoiceFiscalizationRequest.payment = this.payments;

            zr.Info("Calling AlbenoFiscalHelperSrb.SignInvoice on LPFR");

            // RequestId is passed both as a string and as a Guid, together with the
            // advance-payment amounts from the request parameters.
            InvoiceFiscalizationResponsePos resp = AlbenoFiscalHelperSrb.SignInvoice(
                this.invoiceFiscalizationRequest, 
                invoiceRequest.RequestId.ToString(),
                invoiceRequest.Language,
                invoiceRequest.RequestId, 
                invoiceRequest.PayedInAdvanced, 
                invoiceRequest.VatInAdvanced,
                invoiceRequest.ToBpayed);

            zr.Info("AlbenoFiscalHelperSrb.SignInvoice on LPFR...done");

            if (!resp.IsOK)
            {
                // A failed sign call may still have produced a signed invoice, so the last signed
                // invoice for this RequestId is fetched; a non-null result is always OK and
                // replaces resp.
                InvoiceFiscalizationResponsePos respLastInvoice = GetLastSignedInvoice(invoiceRequest.RequestId);

                if (respLastInvoice != null)
                {
                    resp = respLastInvoice;
                } 
                
                // Reached with a failing resp only when the lookup returned null, meaning nothing
                // was found or it was not OK.
                if (!resp.IsOK)
                {
                    zr.Info(
                        "AlbenoFiscalHelperSrb.SignInvoice on LPFR...error has been returned");
                    return this.InvoiceErrorCheck(resp, erType);
                }
            }

            string message = string.Empty;

            // Host errors are collected into message rather than returned at once, so the response
            // below is still built for an invoice that was already signed.
            Errors errInsertPayloadForSuccess = this.host.InsertPayloadForSuccess(
                resp, invoiceRequest.RequestId.ToString(), invoiceRequest.RequestId, fkOrgJedinica, brojKase, 0);
            if (errInsertPayloadForSuccess != null)
            {
                zr.Info(
                    "host.InsertPayloadForSuccess returned error:"
                    + errInsertPayloadForSuccess.Message);
                message += errInsertPayloadForSuccess.Message + Environment.NewLine;
            }

            zr.Info("SerializeObject in progress");
            // DefaultValueHandling.Ignore omits default-valued fields from the payload, and dates
            // are written in ISO format.
            string payLoad = JsonConvert.SerializeObject(
                this.invoiceFiscalizationRequest,
                new JsonSerializerSettings
                    {
                        DefaultValueHandling = DefaultValueHandling.Ignore,
                        DateFormatHandling = DateFormatHandling.IsoDateFormat
                    });
            
            // Assigned through the ref parameter before the journal insert, which takes it as
            // input; the caller gets this response even when a Sql error is returned.
            response = new InvoiceResponse(
                resp.journal, payLoad, invoiceRequest.RequestId, resp.verificationUrl, isWyr, invoiceRequest.ClientReferentInvoiceNumberFooter, resp.verificationQRCode, resp.invoiceNumber, resp.sdcDateTime, resp.invoiceCounterExtension);

            zr.Info("SerializeObject done");

            // Copies are not journaled; for them errInsertJournal is null.
            Errors errInsertJournal = invoiceRequest.InvoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.Copy ? null : this.host.InsertJournal(response, 0);
            if (errInsertJournal != null)
            {
                zr.Info("host.InsertJournal returned error:" + errInsertJournal.Message);
                message += errInsertJournal.Message + Environment.NewLine;
            }

            if (!string.IsNullOrEmpty(message))
            {
                // Joins every host error message, one per line, into one Sql-type error.
                return new Errors(message, ErrorType.Sql);
            }

            return null;
        }

        /// <summary>
        /// The get last signed invoice.
        /// </summary>
        /// <param name="request">
        /// The request.
        /// </param>
        /// <returns>
        /// The <see cref="InvoiceFiscalizationResponsePos"/>.
        /// </returns>
        private InvoiceFiscalizationResponsePos GetLastSignedInvoice(Guid request)
        {
            ILog zr = Logger.Log;
            zr.InfoFormat(
                "AlbenoFiscalHelperSrb.SignInvoice on LPFR response.IsOK equals FALSE...Checking GetLastSignedInvoice Method status response for RequestId: {0}",
                request);

            // The lookup uses the RequestId with a fixed sr-Cyrl-RS language and null for the
            // remaining arguments.
            InvoiceFiscalizationResponsePos respLastInvoice = AlbenoFiscalHelperSrb.GetLastSignedInvoice(request.ToString(), null, "sr-Cyrl-RS", null, null, null);

            if (respLastInvoice == null)
            {
                zr.InfoFormat(
                        "AlbenoFiscalHelperSrb.GetLastSignedInvoice returned null object. returning original resp object (AlbenoFiscalHelperSrb.SignInvoice); RequestId: {0}",
                        request);
                // Null tells CloseFiscalReceipt to keep the original failing response.
                return null;
            }

            if (!respLastInvoice.IsOK)
            {
                zr.InfoFormat(
                    "AlbenoFiscalHelperSrb.GetLastSignedInvoice returned object [respLastInvoice.IsOK == false]. Returning original resp object. RequestId: {0}, Message: {1}",
                    respLastInvoice.RequestId,
                    respLastInvoice.Message);
                // A response that is not OK is also reported as null, so the caller never swaps
                // one failure for another.
                return null;
            }

            zr.InfoFormat(
                "AlbenoFiscalHelperSrb.GetLastSignedInvoice returned object with status OK; requestID={0}, IsOK={1}",
                request,
                respLastInvoice.IsOK);
            return respLastInvoice;
        }

        /// <summary>
        /// The invoice error check.
        /// </summary>
        /// <param name="resp">
        /// The resp.
        /// </param>
        /// <param name="errorType">
        /// The error type.
        /// </param>
        /// <returns>
        /// The <see cref="Errors"/>.
        /// </returns>
        private Errors InvoiceErrorCheck(InvoiceFiscalizationResponsePos resp, ErrorType errorType)
        {
            string returnMessage = string.Empty;
            try
            {
                // A bare errorMessage with no model-state entries is returned as is.
                if ((resp.ModelState == null || resp.ModelState.Count == 0) && !string.IsNullOrEmpty(resp.errorMessage))
                {
                    return new Errors(resp.errorMessage, errorType);
                }



                // If ModelState is null and errorMessage is empty, this Count throws, and the
                // catch block then gives the generic parsing-failure text with the exception
                // message.
                int modelStatesCount = resp.ModelState.Count;
                for (int v = 0; v < modelStatesCount; v++)
                {
                    int errorsCount = resp.ModelState[v].errors.Count;
                    // Builds text such as "property:", newline, then one " - message" line per
                    // error, where each message is looked up through LpfrMessage.
                    returnMessage += string.IsNullOrEmpty(resp.ModelState[v].property) ? string.Empty : resp.ModelState[v].property + ":" + Environment.NewLine;
                    for (int e = 0; e < errorsCount; e++)
                    {
                        // A PIN-required tag returns at once with type PinValidation and drops any
                        // text gathered so far, so the caller can tell a PIN prompt from other
                        // errors.
                        if (resp.ModelState[v].errors[e] == Messages.TAG_PIN_REQUIRED.ToString())
                        {
                            return new Errors(
                                LpfrMessage.GetMessages(resp.ModelState[v].errors[e]).Message,
                                Messages.TAG_PIN_REQUIRED,
                                ErrorType.PinValidation);
                        }

                        returnMessage += " - "
                                         + LpfrMessage.GetMessages(resp.ModelState[v].errors[e]).Message
                                         + Environment.NewLine;
                    }
                } 
            }
            catch (Exception ex)
            {
                returnMessage = "Greška prilikom fiskalizacije dokumenta /neuspešno parsiranje greške/. " + ex.Message;
            }

            // Returns null when no text was gathered; otherwise all gathered text goes into one
            // error of the given type.
            return string.IsNullOrEmpty(returnMessage) ? null : new Errors(returnMessage, errorType);
        }

        
    }
}
