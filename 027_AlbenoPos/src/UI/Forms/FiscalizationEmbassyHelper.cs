/*
 * Fiscalizes a receipt built from a BackCollection for an embassy buyer. The constructor captures
 * the reference document, its date and the two buyer identifiers. Validate unlocks the helper, and
 * the state field enforces that order: Execute refuses to touch the device until Validate has run.
 * Execute then opens a receipt, registers every item in backs, registers payments and closes the
 * receipt with an invoice request that carries the buyer identifiers. Messages from item
 * registration and the payment step are kept as text and are returned together with the close
 * error when CloseFiscalReceipt fails.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using Albeno.Fiscal;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using static Albeno.Pos.Search;
using Albeno.Pos.UI.Forms;
using ESIR_API;
using Albeno.Fiscal.Srb;
using ESIR_API.Fiscals;



namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Responsible for fiscalizing receipts for embassies.
    /// </summary>
    class FiscalizationEmbassyHelper : IFiscalizationBuyerIdHelper
    {
        /// <summary>
        /// The reference document number and date come from the fiscalization parameters and go
        /// unchanged into the invoice request at close; the date may stay null.
        /// </summary>
        DateTime? referenceDocumentDate = null;
        /// <summary>
        /// buyerId and buyerCostCenterId are read from backs once, at construction, so later
        /// reassignment of those properties on the collection does not reach them.
        /// </summary>
        string buyerId;
        string buyerCostCenterId;
        string referenceDocument;

        bool doPermit;
        

        Host host;

        /// <summary>
        /// Starts at Init and becomes Validated only in Validate; Execute checks it before any
        /// device call.
        /// </summary>
        FiscalizationBuyerIdState state;

        internal FiscalizationEmbassyHelper(Host host, IFiscalizationBuyerIdParameters fiscalizationParameters, BackCollection backs)
        {
            this.referenceDocument = fiscalizationParameters.Jikr;
            this.referenceDocumentDate = fiscalizationParameters.DateTimeReference;

            this.buyerId = backs.AmbasadePodatak1;
            this.buyerCostCenterId = backs.AmbasadePodatak2;

            this.host = host;
            state = FiscalizationBuyerIdState.Init;
        }

        /// <summary>
        /// Performs no checks: it always marks the helper Validated and returns true, and the owner
        /// window is not used.
        /// </summary>
        public bool Validate(IWin32Window owner)
        {
            doPermit = true;
            state = FiscalizationBuyerIdState.Validated;
                      
            return doPermit;
        }

        public Errors Execute(IFiscal fiscal, BackCollection backs)
        {
            Errors er = null;
            string errorfirst = string.Empty;
            string errorsecond = string.Empty;

            // Calling Execute before Validate returns an error without opening a receipt.
            if (state != FiscalizationBuyerIdState.Validated)
            {
                return new Errors("Parametri nisu validirani, opcija nije dostupna.");
            }

            er = fiscal.OpenFiscalReceipt(null, null, 0);
            if (er != null)
            {
                Logger.Log.Debug("FiscalizationBuyerIdHelper fiscal.OpenFiscalReceipt [Error] ==> " + er.Message);
            }

            // Each line is registered with absolute values of price, discounted price and count,
            // so negative amounts in backs reach the device as positive.
            foreach (Back back in backs)
            {
                er = fiscal.RegisterReceiptItem
                    (new TradeItem(back.Ptr, back.Name, Math.Abs(back.PriceOff),
                       Math.Abs(back.Price), (byte)back.TariffFiscal, back.Name, 0.00M, back.ItemTagFiscal, back.IdItem, back.Jme, back.EanCode),
                        Math.Abs(back.Count), Math.Abs(back.PriceOff), 0M); // ovde ne stoji nijedna opcija popusta, ceo popust je na nivou racuna
                if (er != null)
                {
                    Logger.Log.Debug("FiscalizationBuyerIdHelper fiscal.RegisterReceiptItem [Error] ==> " + er.Message + " name: " +
                        back.Name + " price: " + back.PriceOff + " count: " + back.Count);
                    errorfirst = er.Message + Environment.NewLine;
                }
            }

            // With no stored document payments, one of three paths is chosen: ProfitApp plus a
            // cash remainder, a special payment code, or cash for the whole total.
            if (backs.BacksDocumentPayments == null || backs.BacksDocumentPayments.Count == 0)
            {
                if (backs.ProfitAppOnBacks.AppRequestType == ProfitApp.ProfitAppRequestType.Payment && backs.ProfitAppOnBacks.ProfitAppAmount > 0)
                {
                    // The ProfitApp share is capped at the receipt total and the rest is paid in
                    // cash. With a total of 1000 and ProfitApp 1200 this registers 1000 and no
                    // cash line. With ProfitApp 300 it registers 300 plus 700 cash.
                    decimal profitAppAmount = backs.ProfitAppOnBacks.ProfitAppAmount > backs.Total ? backs.Total : backs.ProfitAppOnBacks.ProfitAppAmount;
                    decimal turnOver = backs.Total - profitAppAmount;

                    if (profitAppAmount > 0)
                    {
                        Payment payment = new Payment(this.host.User.Point.Sector.ProfitAppBacks.Id, profitAppAmount,
                            this.host.User.Point.Sector.ProfitAppBacks.Fiscal, null);
                        fiscal.RegisterPayment(payment, profitAppAmount);
                    }
                    if (turnOver > 0)
                    {
                        fiscal.RegisterPayment(new Payment(this.host.User.Point.Sector.Cashs.Id, turnOver, PaymentType.Cash), turnOver);
                    }
                }
                else if (backs.PaymentBacksSpecial > 0)
                {
                    // The special code becomes the payment id and appears in the payment name, and
                    // the payment is registered as a cheque for the full total.
                    Payment payment = new Payment(backs.PaymentBacksSpecial, backs.Total, PaymentType.Cheque, null);
                    payment.Name = "Šifra plaćanja - " + backs.PaymentBacksSpecial;

                    fiscal.RegisterPayment(payment, backs.Total);
                }
                else er = fiscal.RegisterCashPaymentTotal();
            }
            else
            {
                // Stored payments are replayed as they are, each one for its own total.
                foreach (PaymentInfo paymentInfo in backs.BacksDocumentPayments)
                {
                    fiscal.RegisterPayment(paymentInfo.Payment, paymentInfo.Payment.Total);
                }
            }


            // Any message kept here is placed after the item messages and before the close message
            // in the returned error text.
            if (er != null)
            {
                Logger.Log.Debug("FiscalizationBuyerIdHelper fiscal.RegisterCashPaymentTotal [Error] ==> " + er.Message);
                errorsecond = er.Message + Environment.NewLine;
            }

            ReceiptsStatistics statistics = new ReceiptsStatistics();
            statistics.InvoiceRequestParameters = new InvoiceFiscalizationRequestAll
                (buyerCostCenterId,
                buyerId,
                null,
                "[" + host.PosNumber + "-" + (host.User.Point.Receipt - 1) + "]",
                InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal,
                InvoiceFiscalizationRequest.TransactionTypeEnum.Sale,
                referenceDocument,
                referenceDocumentDate,
                backs.GuidReceiptBacksNew,
                host.User.Name);

            // The request is rebuilt from the first one, keeping its RequestId and passing the
            // buyer ids again together with a true flag.
            statistics.InvoiceRequestParameters = new InvoiceFiscalizationRequestAll(statistics.InvoiceRequestParameters, buyerCostCenterId, buyerId, statistics.InvoiceRequestParameters.RequestId, true);

            er = fiscal.CloseFiscalReceipt(statistics);
            if (er != null)
            {
                Logger.Log.Debug("FiscalizationBuyerIdHelper fiscal.CloseFiscalReceipt [Error] ==> " + er.Message);
                // The returned error keeps the close error's Ptr and puts the earlier messages in
                // front of the close message.
                return new Errors(errorfirst + errorsecond + er.Message) { Ptr = er.Ptr };
            }

            // null signals that the receipt was closed.
            return null;
        }

        /// <summary>
        /// Always false for this helper.
        /// </summary>
        public bool NonFiscalSlipMI
        {
            get { return false; }
        }
    }
}
