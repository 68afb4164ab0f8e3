/*
 * Prints a fiscal refund receipt that carries the buyer's id and a reference to the original
 * receipt. The factory gives the interactive helper only to a TmSrb device; any other device gets
 * a null helper that permits, prints nothing and reports NonFiscalSlipMI as true. Validate must
 * come before Execute: it fills in missing data and moves state to Validated, and Execute checks
 * that state. Execute then opens a receipt, registers each returned item, registers payments and
 * closes the receipt with the invoice request parameters. The back-office variant never prompts
 * the cashier and refuses when data is missing.
 */
using System;
using System.Windows.Forms;
using ESIR_API.Fiscals;
using Albeno.Fiscal.Srb;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;

namespace Albeno.Pos.UI.Forms
{
    internal class FiscalizationBuyerIdHelper : IFiscalizationBuyerIdHelper
    {
        /// <summary>
        /// Starts as the Pib parameter, and Validate then either prefixes it with a type code or
        /// replaces it with the text the buyer-id dialog returns.
        /// </summary>
        private string buyerId;
        private string buyerCostCenterId;
        private string referenceDocument;
        private DateTime? referenceDocumentDate = null;
        private InvoiceRequestValidatorType invoiceRequestValidatorType;

        /// <summary>
        /// Result of the current Validate call; it is cleared when the cashier leaves the
        /// reference-number prompt empty.
        /// </summary>
        private bool doPermit;
        private Host host;
        /// <summary>
        /// Init until Validate reaches its end; Execute refuses to print while the state is
        /// anything else.
        /// </summary>
        private FiscalizationBuyerIdState state;

        /// <summary>
        /// Copies the reference number, its date, the buyer PIB and the validator type out of the
        /// parameters; state starts at Init.
        /// </summary>
        internal FiscalizationBuyerIdHelper(Host host, IFiscalizationBuyerIdParameters fiscalizationParameters)
        {
            this.invoiceRequestValidatorType = fiscalizationParameters.ValidatorType;
            this.referenceDocument = fiscalizationParameters.Jikr;
            this.referenceDocumentDate = fiscalizationParameters.DateTimeReference;
            this.buyerId = fiscalizationParameters.Pib;
            this.host = host;
            this.state = FiscalizationBuyerIdState.Init;
        }

        public Boolean Validate(IWin32Window owner)
        {
            this.doPermit = true;

            // With no reference number, the cashier must type the data from the printed fiscal
            // slip, and an empty entry blocks the refund.
            if (String.IsNullOrEmpty(referenceDocument))
            {
                MessageAlert.Show(owner, "RAČUN JE KREIRAN PRE ELEKTRONSKE FISKALIZACIJE." + Environment.NewLine + "NEOPHODNO JE UNETI PODATKE SA FISKALNOG ISEČKA");

                using (TextBoxInputLetterNumericGeneric form = new TextBoxInputLetterNumericGeneric(new TextBoxInputBacks(), new TextBoxBufferAddRefundSrb()))
                {
                    form.ShowDialog(owner);
                    String buffer = form.Buffer;
                    if (String.IsNullOrEmpty(buffer))
                    {
                        doPermit = false;
                    }
                    else
                    {
                        // The typed text goes through the API's EncodingConverter before it is
                        // stored as the reference.
                        referenceDocument = ESIR_API.Configuration.EncodingConverter(buffer);
                    }
                }
            }

            if (doPermit)
            {
                // With no PIB supplied, the buyer-id sub-list dialog asks for one and checks it by
                // validator type. Its Buffer is read before the Cancel check, but a Cancel returns
                // false at once and leaves state at Init.
                if (String.IsNullOrEmpty(buyerId))
                {
                    using (PredefinedListTextBoxInput predefinedListTextBoxInput = new PredefinedListTextBoxInput(new SubListInputBuyerId(invoiceRequestValidatorType)))
                    {
                        DialogResult dialogResult = predefinedListTextBoxInput.ShowDialog(owner);
                        buyerId = predefinedListTextBoxInput.Buffer;

                        if (dialogResult == DialogResult.Cancel)
                        {
                            MessageAlert.Show(owner, "ODUSTALI STE OD POVRATA");
                            return false;
                        }
                    }
                }
                else
                {
                    // A supplied PIB gets type code 10, the same value as the "PIB only" row in
                    // PredefinedListBuyerIdHelper; for example "123456789" becomes "10:123456789".
                    buyerId = string.Format("{0}:{1}", 10, buyerId);
                }
            }

            // Reached on every path except a cancelled buyer-id dialog, so state becomes Validated
            // even when an empty reference entry made doPermit false.
            state = FiscalizationBuyerIdState.Validated;
            return doPermit;
        }

        /// <summary>
        /// Open, item and payment failures are only logged and collected; only a failed close
        /// produces a returned Errors, and null means the receipt closed.
        /// </summary>
        public Errors Execute(IFiscal fiscal, BackCollection backs)
        {
            Errors errors = null;
            String messageErrorsExecuteBacks = string.Empty;
            String messageErrorsPaymentExecuteBacks = string.Empty;

            if (state != FiscalizationBuyerIdState.Validated)
            {
                return new Errors("Parametri nisu validirani, opcija nije dostupna.");
            }

            // A failure to open is logged, but items and payments are still sent.
            errors = fiscal.OpenFiscalReceipt(null, null, 0);
            if (errors != null)
            {
                Logger.Log.Debug("FiscalizationBuyerIdHelper fiscal.OpenFiscalReceipt [Error] ==> " + errors.Message);
            }

            foreach (Back back in backs)
            {
                // Prices and quantity pass through Math.Abs, so a line with Count -2 and PriceOff
                // -150 is registered as 2 at 150.
                errors = fiscal.RegisterReceiptItem(new TradeItem(
                    back.Ptr,
                    back.Name,
                    Math.Abs(back.PriceOff),
                    Math.Abs(back.Price),
                    (Byte)back.TariffFiscal,
                    back.Name,
                    0M,
                    back.ItemTagFiscal,
                    back.IdItem,
                    back.Jme,
                    back.EanCode),
                    Math.Abs(back.Count),
                    Math.Abs(back.PriceOff),
                    0M);

                if (errors != null)
                {
                    Logger.Log.Debug("FiscalizationBuyerIdHelper fiscal.RegisterReceiptItem [Error] ==> " + errors.Message + " name: " + back.Name + " price: " + back.PriceOff + " count: " + back.Count);
                    // Assignment, not append, so only the message of the last failing item reaches
                    // the final error text.
                    messageErrorsExecuteBacks = errors.Message + Environment.NewLine;
                }
            }

            // With no payments recorded on the original document, the payment is built from the
            // ProfitApp amount, from a special payment code, or as cash for the whole total.
            // Otherwise each recorded payment is registered again with its own total.
            if (backs.BacksDocumentPayments == null || backs.BacksDocumentPayments.Count == 0)
            {
                if (backs.ProfitAppOnBacks.AppRequestType == ProfitAppRequestType.Payment && backs.ProfitAppOnBacks.ProfitAppAmount > 0M)
                {
                    // The ProfitApp share is capped at the refund total and the rest goes to cash.
                    // With total 1000, ProfitApp 1200 gives 1000 and no cash, and ProfitApp 300
                    // gives 300 and 700 cash.
                    Decimal profitAppAmount = backs.ProfitAppOnBacks.ProfitAppAmount > backs.Total ? backs.Total : backs.ProfitAppOnBacks.ProfitAppAmount;
                    Decimal cashAmount = backs.Total - profitAppAmount;

                    if (profitAppAmount > 0M)
                    {
                        // Uses the payment id and fiscal code configured as ProfitAppBacks on the
                        // user's point sector.
                        Payment profitAppPayment = new Payment(host.User.Point.Sector.ProfitAppBacks.Id, profitAppAmount, host.User.Point.Sector.ProfitAppBacks.Fiscal, (EftTransactionDataReceived)null);
                        fiscal.RegisterPayment(profitAppPayment, profitAppAmount);
                    }

                    if (cashAmount > 0M)
                    {
                        fiscal.RegisterPayment(new Payment(host.User.Point.Sector.Cashs.Id, cashAmount, PaymentType.Cash), cashAmount);
                    }
                }
                else if (backs.PaymentBacksSpecial > 0)
                {
                    // The special code is registered as a Cheque-type payment for the whole total,
                    // named after that code.
                    Payment specialPayment = new Payment(backs.PaymentBacksSpecial, backs.Total, PaymentType.Cheque, (EftTransactionDataReceived)null);
                    specialPayment.Name = "Šifra plaćanja - " + backs.PaymentBacksSpecial;
                    fiscal.RegisterPayment(specialPayment, backs.Total);
                }
                else
                {
                    // This branch is the only payment call whose result is kept in errors.
                    errors = fiscal.RegisterCashPaymentTotal();
                }
            }
            else
            {
                foreach (PaymentInfo payment in backs.BacksDocumentPayments)
                {
                    fiscal.RegisterPayment(payment.Payment, payment.Payment.Total);
                }
            }

            // Unless RegisterCashPaymentTotal ran, errors still holds the result of the last item
            // registration. A failing last item is therefore also logged here under the cash-total
            // label.
            if (errors != null)
            {
                Logger.Log.Debug("FiscalizationBuyerIdHelper fiscal.RegisterCashPaymentTotal [Error] ==> " + errors.Message);
                messageErrorsPaymentExecuteBacks = errors.Message + Environment.NewLine;
            }

            // A Normal Refund request carries the buyer id, the reference number and date, the new
            // receipt's GUID and the user's name. Its label is the POS number and the point's
            // receipt counter minus one, so POS 3 with counter 58 gives "[3-57]".
            ReceiptsStatistics receiptsStatistics = new ReceiptsStatistics
            {
                InvoiceRequestParameters = new ESIR_API.InvoiceFiscalizationRequestAll(
                    buyerCostCenterId,
                    buyerId,
                    null,
                    "[" + host.PosNumber + "-" + (host.User.Point.Receipt - 1) + "]",
                    InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal,
                    InvoiceFiscalizationRequest.TransactionTypeEnum.Refund,
                    referenceDocument,
                    referenceDocumentDate,
                    backs.GuidReceiptBacksNew,
                    host.User.Name)
            };            

            errors = fiscal.CloseFiscalReceipt(receiptsStatistics);
            if (errors != null)
            {
                Logger.Log.Debug("FiscalizationBuyerIdHelper fiscal.CloseFiscalReceipt [Error] ==> " + errors.Message);
                // The item and payment messages are put before the close message, and the close
                // error's Ptr is kept.
                return new Errors(messageErrorsExecuteBacks + messageErrorsPaymentExecuteBacks + errors.Message)
                {
                    Ptr = errors.Ptr
                };
            }

            return null;
        }

        public Boolean NonFiscalSlipMI
        {
            get
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Returned by the factory for any device that is not TmSrb: Validate always permits, Execute
    /// prints nothing and returns null, and NonFiscalSlipMI is true.
    /// </summary>
    internal class FiscalizationBuyerIdHelperNull : IFiscalizationBuyerIdHelper
    {
        public Boolean Validate(IWin32Window owner)
        {
            return true;
        }

        public Errors Execute(IFiscal fiscal, BackCollection backs)
        {
            return null;
        }

        public Boolean NonFiscalSlipMI
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Same receipt sequence with no prompting; the missing-data check and the payment handling
    /// differ from the interactive helper.
    /// </summary>
    internal class FiscalizationBackOfficeBuyerIdHelper : IFiscalizationBuyerIdHelper
    {
        private String buyerId;
        private String buyerCostCenterId;
        private String referenceDocument;
        private DateTime? referenceDocumentDate = null;

        private bool doPermit;
        private Host host;
        private FiscalizationBuyerIdState state;

        internal FiscalizationBackOfficeBuyerIdHelper(Host host, IFiscalizationBuyerIdParameters fiscalizationParameters)
        {
            this.referenceDocument = fiscalizationParameters.Jikr;
            this.referenceDocumentDate = fiscalizationParameters.DateTimeReference;
            this.buyerId = fiscalizationParameters.Pib;
            this.host = host;
            this.state = FiscalizationBuyerIdState.Init;
        }

        public Boolean Validate(IWin32Window owner)
        {
            this.doPermit = true;

            String reMessage = String.Empty;
            // Both checks run before the alert, so when both values are empty it lists both
            // missing items together.
            if (String.IsNullOrEmpty(referenceDocument))
            {
                reMessage += "- REFERENTNI BROJ" + Environment.NewLine;
                doPermit = false;
            }

            if (String.IsNullOrEmpty(buyerId))
            {
                reMessage += "- ID KUPCA" + Environment.NewLine;
                doPermit = false;
            }

            if (!doPermit)
            {
                MessageAlert.Show(owner, "NEDOSTAJU PODACI ZA USPEŠNU FISKALIZACIJU:" + Environment.NewLine + reMessage);
                return false;
            }

            // Here the supplied reference is converted, and the buyer id is used as given with no
            // type prefix.
            referenceDocument = ESIR_API.Configuration.EncodingConverter(referenceDocument);
            // State is set only on success, so Execute stays blocked after a failed Validate.
            state = FiscalizationBuyerIdState.Validated;
            return true;
        }

        public Errors Execute(IFiscal fiscal, BackCollection backs)
        {
            Errors errors = null;
            String messageErrorsExecuteBacks = string.Empty;
            String messageErrorsPaymentExecuteBacks = string.Empty;

            if (state != FiscalizationBuyerIdState.Validated)
            {
                return new Errors("Parametri nisu validirani, opcija nije dostupna.");
            }

            errors = fiscal.OpenFiscalReceipt(null, null, 0);
            if (errors != null)
            {
                Logger.Log.Debug("FiscalizationBuyerIdHelper fiscal.OpenFiscalReceipt [Error] ==> " + errors.Message);
            }

            foreach (Back back in backs)
            {
                errors = fiscal.RegisterReceiptItem(new TradeItem(
                        back.Ptr,
                        back.Name,
                        Math.Abs(back.PriceOff),
                        Math.Abs(back.Price),
                        (Byte)back.TariffFiscal,
                        back.Name,
                        0M,
                        back.ItemTagFiscal,
                        back.IdItem,
                        back.Jme,
                        back.EanCode),
                        Math.Abs(back.Count),
                        Math.Abs(back.PriceOff),
                        0M);

                if (errors != null)
                {
                    Logger.Log.Debug("FiscalizationBuyerIdHelper fiscal.RegisterReceiptItem [Error] ==> " + errors.Message + " name: " + back.Name + " price: " + back.PriceOff + " count: " + back.Count);
                    messageErrorsExecuteBacks = errors.Message + Environment.NewLine;
                }
            }

            // Becomes true when any recorded payment has Id 652; the close then uses the second
            // request constructor.
            Boolean cashOnReturn = false;
            // A non-null but empty list registers no payment and skips the cash total.
            if (backs.BacksDocumentPayments != null)
            {
                foreach (PaymentInfo payment in backs.BacksDocumentPayments)
                {
                    if (payment.Payment.Id == 652)
                    {
                        cashOnReturn = true;
                    }

                    errors = fiscal.RegisterPayment(payment.Payment, payment.Payment.Total);
                    if (errors != null)
                    {
                        Logger.Log.Debug("fiscal.RegisterPayment [Error] ==> " + errors.Message);
                        // Payment failures are appended here, so several messages can be kept.
                        messageErrorsPaymentExecuteBacks += errors.Message + Environment.NewLine;
                    }
                }
            }
            else
            {
                errors = fiscal.RegisterCashPaymentTotal();
            }

            // Holds the last payment result, the cash-total result or, with an empty list, the
            // last item result; its message replaces the appended payment messages.
            if (errors != null)
            {
                Logger.Log.Debug("FiscalizationBuyerIdHelper fiscal.RegisterCashPaymentTotal [Error] ==> " + errors.Message);
                messageErrorsPaymentExecuteBacks = errors.Message + Environment.NewLine;
            }

            ReceiptsStatistics receiptsStatistics = new ReceiptsStatistics
            {
                InvoiceRequestParameters = new ESIR_API.InvoiceFiscalizationRequestAll(
                    buyerCostCenterId,
                    buyerId,
                    null,
                    "[" + host.PosNumber + "-" + (host.User.Point.Receipt - 1) + "]",
                    InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal,
                    InvoiceFiscalizationRequest.TransactionTypeEnum.Refund,
                    referenceDocument,
                    referenceDocumentDate,
                    backs.GuidReceiptBacksNew,
                    host.User.Name)
            };

            if (cashOnReturn)
            {
                // Builds a new request from the first one plus the cost center, the buyer id, the
                // GUID and a true flag.
                receiptsStatistics.InvoiceRequestParameters = new ESIR_API.InvoiceFiscalizationRequestAll(
                    receiptsStatistics.InvoiceRequestParameters,
                    buyerCostCenterId,
                    buyerId,
                    backs.GuidReceiptBacksNew,
                    true);
            }

            errors = fiscal.CloseFiscalReceipt(receiptsStatistics);
            if (errors != null)
            {
                Logger.Log.Debug("FiscalizationBuyerIdHelper fiscal.CloseFiscalReceipt [Error] ==> " + errors.Message);
                return new Errors(messageErrorsExecuteBacks + messageErrorsPaymentExecuteBacks + errors.Message)
                {
                    Ptr = errors.Ptr
                };
            }

            return null;
        }

        public Boolean NonFiscalSlipMI
        {
            get
            {
                return false;
            }
        }
    }

    internal class FiscalizationBuyerIdFactory
    {
        /// <summary>
        /// Chooses the interactive helper only when the device is TmSrb; every other device gets
        /// the null helper.
        /// </summary>
        internal static IFiscalizationBuyerIdHelper Create(Host host, IFiscalizationBuyerIdParameters fiscalizationParameters, IFiscal fiscal)
        {
            if (fiscal is TmSrb)
            {
                return new FiscalizationBuyerIdHelper(host, fiscalizationParameters);
            }

            return new FiscalizationBuyerIdHelperNull();
        }
    }
}
