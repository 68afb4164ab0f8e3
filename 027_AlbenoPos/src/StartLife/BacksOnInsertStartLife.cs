/*
 * Prints a refund fiscal receipt for the returned items in a fixed order: open the receipt,
 * register every back, register the cash payment total, then close it with fiscalization data that
 * marks the transaction as a refund. The first failing step ends the run and returns an Errors
 * whose Ptr names the step: 200 for opening, 201 for an item, 202 for the payment and 203 for
 * closing. A null return means all four steps succeeded.
 */
using System;
using Albeno.Pos.Devices;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Hosts;
using Albeno.StartLife.Manage;

namespace Albeno.Pos.StartLife
{
    internal class BacksOnInsertStartLife : IBacksOnInsertApiErrors
    {
        private readonly IFiscal fiscal;
        private readonly BackCollection _backs;
        private readonly Host host;
        private readonly long receiptNo;
        private readonly string referenceDocumentFiscal;
        private readonly DateTime referenceDocumentDateFiscal;

        internal BacksOnInsertStartLife(IFiscal fiscal, BackCollection _backs, Host host, long receiptNo, string referenceDocumentFiscal, DateTime referenceDocumentDateFiscal)
        {
            this.fiscal = fiscal;
            this._backs = _backs;
            this.host = host;
            this.receiptNo = receiptNo;
            this.referenceDocumentFiscal = referenceDocumentFiscal;
            this.referenceDocumentDateFiscal = referenceDocumentDateFiscal;
        }

        public Errors Execute()
        {
            string errMessage = string.Empty;
            string errCashPaymentTotal = string.Empty;
            // The receipt is opened with null arguments and 0; an error here returns before any
            // item is sent.
            Errors err = fiscal.OpenFiscalReceipt(null, null, 0);
            if (err != null)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Calling fiscal.OpenFiscalReceipt generated error: {0}", err.Message);
                }
                return new Errors(err.Message) { Ptr = 200 };
            }

            // Counts and prices are passed as absolute values, so a back with Count -2 and
            // PriceOff -150 is registered as 2 at 150.
            foreach (Back back in _backs)
            {
                err = fiscal.RegisterReceiptItem(new TradeItem(back.Ptr, back.Name, Math.Abs(back.PriceOff), Math.Abs(back.Price), (byte)back.TariffFiscal, back.Name, 0, back.ItemTagFiscal, back.IdItem, back.Jme, back.EanCode), Math.Abs(back.Count), Math.Abs(back.PriceOff), 0);
                if (err != null)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("Calling fiscal.RegisterReceiptItem [Error] ==> " + err.Message + " name: " + back.Name + " price: " + back.PriceOff + " count: " + back.Count);
                    }
                    // The failing item stops the loop, so later backs are not registered.
                    errMessage = err.Message + Environment.NewLine;
                    return new Errors(errMessage) {Ptr = 201};
                }
            }

            err = fiscal.RegisterCashPaymentTotal();
            if (err != null)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.Debug("Calling fiscal.RegisterCashPaymentTotal [Error] ==> " + err.Message);
                }
                errCashPaymentTotal = err.Message + Environment.NewLine;
                return new Errors(errCashPaymentTotal) {Ptr = 202};
            }

            ReceiptsStatistics receiptsStatistics = new ReceiptsStatistics();
            // The closing request carries the receipt number prefixed with "20:", the POS number
            // and point receipt formatted like "[3-1542]", the refund transaction type, the
            // reference document and date from the constructor, the backs' new receipt GUID and
            // the user name.
            receiptsStatistics.InvoiceRequestParameters = new ESIR_API.InvoiceFiscalizationRequestAll(
                    null, string.Format("{0}:{1}", 20, receiptNo), null, string.Format("[{0}-{1}]", host.PosNumber, host.User.Point.Receipt),
                    Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.InvoiceTypeEnum.Normal,
                    Albeno.Fiscal.Srb.InvoiceFiscalizationRequest.TransactionTypeEnum.Refund,
                    this.referenceDocumentFiscal, this.referenceDocumentDateFiscal, _backs.GuidReceiptBacksNew, host.User.Name, null, null, null
                    );
            err = fiscal.CloseFiscalReceipt(receiptsStatistics);
            if (err != null)
            {
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.Debug("Calling fiscal.CloseFiscalReceipt [Error] ==> " + err.Message);
                }
                return new Errors(err.Message) { Ptr = 203 };
            }
            return null;
        }
    }
}
