/*
 * Prints card payment slips on the fiscal device as non-fiscal receipts. The collection overload
 * passes each payment to the single-payment overload. That overload, like the print manager
 * overload, prints copies 1 to slipNo. When a print call returns a non-null result, it closes any
 * document the device still reports as open.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Devices;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI.Controls;
    using log4net;

    internal class EftPaymentPrintSlip
    {
        internal static void Print(PaymentCollection payments, Albeno.Pos.Devices.IFiscal fiscal, int slipNo)
        {
            if (payments == null) return;

            foreach (Payment payment in payments)
            {
                EftPaymentPrintSlip.Print(payment, fiscal, slipNo);
            }
        }

        /// <summary>
        /// A payment without a SlipReceiptPrintManager prints nothing, and a slipNo of 0 or less
        /// prints nothing either.
        /// </summary>
        internal static void Print(Payment payment, Albeno.Pos.Devices.IFiscal fiscal, int slipNo)
        {
            if (payment.SlipReceiptPrintManager != null)
            {
                // The copy index is passed to PrintSlip, so slipNo 2 prints PrintSlip(1) and then
                // PrintSlip(2).
                for (int i = 1; i <= slipNo; i++)
                {
                    if (fiscal.PrintNonFiscalReceipt(null, payment.SlipReceiptPrintManager.PrintSlip(i)) != null)
                    {
                        Logger.Log.Info("Skipping document if necessary.");
                        // The transaction state is refreshed before HasDocument is checked. An
                        // open document is then closed before the next copy is printed.
                        FiscalTransactionState state = new FiscalTransactionState();
                        fiscal.GetFiscalTransactionState(state);
                        if (fiscal.HasDocument)
                        {
                            Logger.Log.Debug("Opened document has been found. Skipping document.");
                            fiscal.CloseNonFiscalReceipt();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same loop as the payment overload, for a print manager that is not attached to a
        /// Payment.
        /// </summary>
        internal static void Print(Albeno.Pos.Devices.INonFiscalPrintManager printSlip, Albeno.Pos.Devices.IFiscal fiscal, int slipNo)
        {
            if (printSlip != null)
            {
                for (int i = 1; i <= slipNo; i++)
                {
                    if (fiscal.PrintNonFiscalReceipt(null, printSlip.PrintSlip(i)) != null)
                    {
                        Logger.Log.Info("Skipping document if necessary.");
                        FiscalTransactionState state = new FiscalTransactionState();
                        fiscal.GetFiscalTransactionState(state);
                        if (fiscal.HasDocument)
                        {
                            Logger.Log.Debug("Opened document has been found. Skipping document.");
                            fiscal.CloseNonFiscalReceipt();
                        }
                    }
                }
            }
        }
    }
}
