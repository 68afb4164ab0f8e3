/*
 * Collects receipt items and payments, then fiscalizes them in one call to CloseFiscalReceipt.
 * Items and payments accumulate in two lists through the RegisterReceiptItem and RegisterPayment
 * overloads. CloseFiscalReceipt checks their totals with the injected
 * IInvoiceRegisterControlPreFiscal, copies header fields into the request object, applies the
 * tax-free strategy and signs through AlbenoFiscalHelperSrb. After a failed signing it fetches the
 * last signed invoice for the same request id. Successful results go to the injected IServer
 * before the response is built. ResetInvoice has to run before CloseFiscalReceipt, because only it
 * creates the request object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Albeno.Fiscal.Srb;
using ESIR_API.Hosts;
using ESIR_API.Print;
using log4net;
using Newtonsoft.Json;

namespace ESIR_API.Fiscals
{
    public class InvoiceRegister : IInvoiceRegister
    {
        /// <summary>
        /// Null until ResetParameters runs. CloseFiscalReceipt fills it, attaches the item and
        /// payment lists and serializes it as the response payload.
        /// </summary>
        private InvoiceFiscalizationRequest invoiceFiscalizationRequest;
        private List<InvoiceFiscalizationRequest.Payment> payments = new List<InvoiceFiscalizationRequest.Payment>();
        private List<InvoiceFiscalizationRequest.Item> items = new List<InvoiceFiscalizationRequest.Item>();
        private IInvoiceRegisterControlPreFiscal controlPreFiscal;
        private IServer host;
        /// <summary>
        /// Converts BuyerId and BuyerCostCenterId before they go into the request; the other header
        /// strings are copied as given.
        /// </summary>
        private IEncodingConverter converter;
        public InvoiceRegister(IServer host, IInvoiceRegisterControlPreFiscal controlPreFiscal)
        {
            this.host = host;
            this.controlPreFiscal = controlPreFiscal;
            converter = new AsciiConverter(false);

        }

        public void ResetInvoice()
        {
            ResetParameters();
        }

        public Errors RegisterReceiptItem(ITradeItemNameParse tradeItemName, decimal price, decimal off, string tarrif, IGtinParse gtin)
        {
            return RegisterReceiptItem(tradeItemName, 1, price, off, tarrif, gtin);
        }

        /// <summary>
        /// Price is rounded to 2 decimals and quantity to 3, then the total is rounded from their
        /// product. For example, price 10.005 and quantity 1.2345 give 10.01 × 1.235 = 12.36235,
        /// stored as 12.36. Null is returned, the same success value CloseFiscalReceipt checks for.
        /// </summary>
        public Errors RegisterReceiptItem(ITradeItemNameParse tradeItemName, decimal quantity, decimal price, decimal off, string tarrif, IGtinParse gtin)
        {
            decimal pr = decimal.Round(price, 2, MidpointRounding.AwayFromZero);
            decimal q = decimal.Round(quantity, 3, MidpointRounding.AwayFromZero);
            decimal totalAmount = decimal.Round(pr * q, 2, MidpointRounding.AwayFromZero);

            items.Add(new InvoiceFiscalizationRequest.Item
            {
                name = tradeItemName.NameDisplay(),
                quantity = q,
                unitPrice = pr,
                totalAmount = totalAmount,
                gtin = gtin.GtinParse(),
                labels = new List<string> { tarrif }
            });


            return null;
        }

        /// <summary>
        /// The caller's list is kept, not copied, so a later ResetInvoice clears it and a tax-free
        /// CloseFiscalReceipt swaps it for a new list.
        /// </summary>
        public Errors RegisterReceiptItem(List<InvoiceFiscalizationRequest.Item> _items)
        {
            items = _items;
            return null;
        }

        /// <summary>
        /// Same reference rule as the item list: the single-payment overload and ResetInvoice both
        /// clear and refill this list object in place.
        /// </summary>
        public Errors RegisterPayment(List<InvoiceFiscalizationRequest.Payment> _payments)
        {
            payments = _payments;
            return null;
        }

        /// <summary>
        /// Merges the new payment into the existing ones by payment type, summing amounts and
        /// rounding each sum to 2 places. For example, cash 100 followed by cash 50.555 leaves one
        /// cash entry of 150.56. Groups keep the order in which each type first appeared.
        /// </summary>
        public Errors RegisterPayment(InvoiceFiscalizationRequest.PaymentTypeEnum payment, decimal amount)
        {

            // The grouping query below is lazy and reads this copy, so clearing payments before
            // enumerating it does not empty the query's source.
            List<InvoiceFiscalizationRequest.Payment> _payments = new List<InvoiceFiscalizationRequest.Payment>();

            foreach (var p in payments)
                _payments.Add(p);

            _payments.Add(new InvoiceFiscalizationRequest.Payment
            {
                amount = amount,
                paymentType = payment
            });

            var list = _payments.GroupBy(x => new
            {
                x.paymentType
            }).Select(g => new
            {
                g.Key.paymentType,
                amount = g.Sum(y => y.amount)
            });


            payments.Clear();

            foreach (var item in list)
            {
                payments.Add(new InvoiceFiscalizationRequest.Payment
                {
                    paymentType = item.paymentType,
                    amount = decimal.Round(item.amount ?? 0, 2, MidpointRounding.AwayFromZero)
                });
            }

            return null;
        }

        /// <summary>
        /// Clear empties the current list objects, which may be lists a caller passed to
        /// RegisterReceiptItem or RegisterPayment.
        /// </summary>
        private void ResetParameters()
        {
            invoiceFiscalizationRequest = new InvoiceFiscalizationRequest();
            payments.Clear();
            items.Clear();
        }

        public Errors CloseFiscalReceipt(IInvoiceFiscalizationRequestParameters invoiceRequest, ref IInvoiceResponse response, int fkOrgJedinica, short brojKase)
        {
            Logger.Log.Info(@"CloseFiscalReceipt/controlPreFiscal.ControlPreFiscalTotals");

            // Totals are checked on the items and payments as registered, before any tax-free
            // reduction changes item prices.
            var err = controlPreFiscal.ControlPreFiscalTotals(items, payments);

            Logger.Log.Info(@"CloseFiscalReceipt/controlPreFiscal.ControlPreFiscalTotals....done");

            if (err != null)
            {
                Logger.Log.Info(@"CloseFiscalReceipt/controlPreFiscal.ControlPreFiscalTotals....errors:"+err.Message);
                return err;
            }

            // Derived from the request before signing and used for the errors that
            // InvoiceErrorCheck builds.
            ErrorType eType = FiscalizationErrorTypeGenerator.GeErrorType(invoiceRequest);

            invoiceFiscalizationRequest.dateAndTimeOfIssue = invoiceRequest.DateAndTimeOfIssue;
            invoiceFiscalizationRequest.invoiceType = invoiceRequest.InvoiceType;
            invoiceFiscalizationRequest.transactionType = invoiceRequest.TransactionType;
            invoiceFiscalizationRequest.cashier = invoiceRequest.Cashier;
            invoiceFiscalizationRequest.invoiceNumber = invoiceRequest.InvoiceNumber;
            bool isPrintReceiptCopy = false;

            // Only a ProForma sale asks the response to print a receipt copy.
            if (invoiceRequest.TransactionType == InvoiceFiscalizationRequest.TransactionTypeEnum.Sale && invoiceRequest.InvoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.ProForma)
                isPrintReceiptCopy = true;

            if (invoiceRequest.BuyerId != null)
                invoiceFiscalizationRequest.buyerId = converter.Convert(invoiceRequest.BuyerId);

            if (invoiceRequest.BuyerCostCenterId != null)
                invoiceFiscalizationRequest.buyerCostCenterId = converter.Convert(invoiceRequest.BuyerCostCenterId);

            // Referent fields are set only when supplied; otherwise they keep whatever the request
            // object already holds.
            if (invoiceRequest.ReferentDocumentNumber != null)
                invoiceFiscalizationRequest.referentDocumentNumber = invoiceRequest.ReferentDocumentNumber;

            if (invoiceRequest.ReferentDocumentDt != null)
                invoiceFiscalizationRequest.referentDocumentDT = invoiceRequest.ReferentDocumentDt;

            // Created after referentDocumentDT is set, because the tax-free strategy takes its tax
            // date from that field.
            var taxStrategy = FiscalTaxFreeFactory.Create(invoiceFiscalizationRequest, invoiceRequest.ReduceTax);

            // Passed by ref, so the embassy strategy replaces the items field with the new reduced
            // list, and that list is the one attached to the request.
            taxStrategy.ReduceTax(ref items);

            invoiceFiscalizationRequest.items = items;
            invoiceFiscalizationRequest.payment = payments;
            
            Logger.Log.Info("Calling AlbenoFiscalHelperSrb.SignInvoice on LPFR");

            // The request id is passed both as a string and as a Guid, and the advance-payment
            // amounts come from invoiceRequest rather than from the request object.
            var resp = AlbenoFiscalHelperSrb.SignInvoice(invoiceFiscalizationRequest, invoiceRequest.RequestId.ToString(),
                                                           invoiceRequest.Language,
                                                           invoiceRequest.RequestId,
                                                           invoiceRequest.PayedInAdvanced,
                                                           invoiceRequest.VatInAdvanced,
                                                           invoiceRequest.ToBpayed);

            Logger.Log.Info("AlbenoFiscalHelperSrb.SignInvoice on LPFR...done");

            if (!resp.IsOK)
            {
                // When the lookup yields a response, it replaces resp and execution continues as a
                // success. A null keeps the original failure, which InvoiceErrorCheck turns into
                // Errors.
                var respLastInvoice = GetLastSignedInvoice(invoiceRequest.RequestId);

                if (respLastInvoice != null)
                {
                    resp = respLastInvoice;
                }

                if (!resp.IsOK)
                {
                
                    Logger.Log.Info("AlbenoFiscalHelperSrb.SignInvoice on LPFR...error has been returned");
                    //Check for errors
                    return InvoiceErrorCheck(resp, eType);
                
                }
                

            }

            // Collects database errors instead of returning at once, so the journal insert is
            // still attempted and response is still built when the payload insert fails.
            var errMessage = string.Empty;


            //Insert payload into DB for success on server
            var errInsertForSucces = host.InsertPayloadForSuccess(resp, invoiceRequest.RequestId.ToString(), invoiceRequest.RequestId, fkOrgJedinica, brojKase, 0);

            if (errInsertForSucces != null)  {
                Logger.Log.Info("host.InsertPayloadForSuccess returned error:" + errInsertForSucces.Message);
                errMessage += errInsertForSucces.Message + Environment.NewLine;
            }

            Logger.Log.Info("SerializeObject in progress");

                  
            // DefaultValueHandling.Ignore leaves out members at their default values, such as null
            // strings and zero amounts, and dates are written in ISO 8601 form.
            var payload = Newtonsoft.Json.JsonConvert.SerializeObject(invoiceFiscalizationRequest, new JsonSerializerSettings() {
                DefaultValueHandling = DefaultValueHandling.Ignore,
                DateFormatHandling = DateFormatHandling.IsoDateFormat
                            });
            
            //Prepare response
            response = new InvoiceResponse(resp.journal, payload, invoiceRequest.RequestId, resp.verificationUrl,
                isPrintReceiptCopy, invoiceRequest.ClientReferentInvoiceNumberFooter, resp.verificationQRCode,
                resp.invoiceNumber, resp.sdcDateTime, resp.invoiceCounterExtension, invoiceRequest.NonFiscalText);

            Logger.Log.Info("SerializeObject done");

            //Insert journal for success in server
            var errInsertJournal = (invoiceRequest.InvoiceType == InvoiceFiscalizationRequest.InvoiceTypeEnum.ProForma) ? null : host.InsertJournal(response, 0, invoiceRequest.NonFiscalText);

            // InsertJournal takes the finished response, which is why response is built first.
            // ProForma invoices skip the journal, leaving this error null.
            if (errInsertJournal != null)  {
                Logger.Log.Info("host.InsertJournal returned error:" + errInsertJournal.Message);

                errMessage += errInsertJournal.Message + Environment.NewLine;
            }

            // A non-null result here is always ErrorType.Sql and joins both messages, one per
            // line. Response has already been assigned, so callers receive it in that case too.
            if (!string.IsNullOrEmpty(errMessage))
                return new Errors(errMessage, ErrorType.Sql);
            else
                return null;
        }

        /// <summary>
        /// Used when the LPFR signing response is not OK. The LPFR server may still have processed the request,
        /// so the last signed invoice for the request id is retrieved and used if its status is OK.
        /// </summary>
        private InvoiceFiscalizationResponsePos GetLastSignedInvoice(Guid request)
        {
            Logger.Log.InfoFormat("AlbenoFiscalHelperSrb.SignInvoice on LPFR response.IsOK equals FALSE...Checking GetLastSignedInvoice Method status response for RequestId: {0}", request);

            // The lookup uses the sr-Cyrl-RS language and nulls for the remaining arguments,
            // whatever language the original request used.
            var respLastInvoice = AlbenoFiscalHelperSrb.GetLastSignedInvoice(request.ToString(), null, "sr-Cyrl-RS", null, null, null);

            if (respLastInvoice == null)
            {
                Logger.Log.InfoFormat("AlbenoFiscalHelperSrb.GetLastSignedInvoice returned null object. returning original resp object (AlbenoFiscalHelperSrb.SignInvoice); RequestId: {0}", request);

                return null;
            }


            if (!respLastInvoice.IsOK)
            {
                //If the status is not OK, the original resp object (from AlbenoFiscalHelperSrb.SignInvoice) is kept
                Logger.Log.InfoFormat("AlbenoFiscalHelperSrb.GetLastSignedInvoice returned object [respLastInvoice.IsOK == false]. Returning original resp object. RequestId: {0}, Message: {1}", respLastInvoice.RequestId, respLastInvoice.Message);

                return null;
            }

            Logger.Log.InfoFormat("AlbenoFiscalHelperSrb.GetLastSignedInvoice returned object with status OK; requestID={0}, IsOK={1}", request, respLastInvoice.IsOK);

            return respLastInvoice;
        }

        /// <summary>
        /// errorMessage is used only when ModelState is null or empty. If both are missing, the Count access
        /// throws and the catch block builds the message.
        /// </summary>
        private Errors InvoiceErrorCheck(InvoiceFiscalizationResponsePos resp, ErrorType errorType)
        {
            string message = string.Empty;
            try
            {
                if ((resp.ModelState == null || resp.ModelState.Count == 0) && !string.IsNullOrEmpty(resp.errorMessage))
                    return new Errors(resp.errorMessage, errorType);

                // Each model-state entry with a non-empty property name adds a heading line. One "
                // - " line follows for each of its errors, as translated by LpfrMessage, e.g.
                // "items:" then " - text".
                var propertyCount = resp.ModelState.Count;
                for (int i = 0; i < propertyCount; i++)
                {
                    var errornCount = resp.ModelState[i].errors.Count;
                    message += string.IsNullOrEmpty(resp.ModelState[i].property) ? string.Empty : resp.ModelState[i].property + ":" + Environment.NewLine;
                    for (int j = 0; j < errornCount; j++)
                    {
                        // A PIN-required error ends the scan at once and returns
                        // ErrorType.PinValidation with the Messages.TAG_PIN_REQUIRED code,
                        // discarding any text gathered so far.
                        if (resp.ModelState[i].errors[j] == Messages.TAG_PIN_REQUIRED.ToString())
                        {
                            return new Errors(LpfrMessage.GetMessages(resp.ModelState[i].errors[j]).Message, Messages.TAG_PIN_REQUIRED, ErrorType.PinValidation);


                        }
                        message += " - " + LpfrMessage.GetMessages(resp.ModelState[i].errors[j]).Message + Environment.NewLine;
                    }

                }

            }
            catch (Exception ex)
            {
                // The fixed text replaces, rather than extends, anything already gathered.
                message = "Greška prilikom fiskalizacije dokumenta /neuspešno parsiranje greške/. " + ex.Message; 
            }

            // With an empty ModelState and no errorMessage nothing is gathered, and null is
            // returned.
            if (!string.IsNullOrEmpty(message))
                return new Errors(message, errorType);
            else
                return null;

        }


        /// <summary>
        /// Items and Payments return the live lists, so changes made through them affect the next
        /// CloseFiscalReceipt.
        /// </summary>
        public List<InvoiceFiscalizationRequest.Item> Items
        {
            get { return items; }
        }
        public List<InvoiceFiscalizationRequest.Payment> Payments
        {
            get { return payments; }
        }
        public InvoiceFiscalizationRequest InvoiceFiscalsRequest
        {
            get { return invoiceFiscalizationRequest; }
        }
    }
}
