/*
 * Prints card slips as non-fiscal receipts on the fiscal device, slipNo copies each. The
 * collection overload passes each payment to the Payment overload, which uses its
 * SlipReceiptPrintManager. The print-manager overload runs the same loop directly. After a copy
 * whose print call returns non-null, the fiscal state is read, and a document left open is closed.
 */
namespace Albeno.Pos.UI.Forms
{
    using Albeno.Pos.Devices;

    internal class EftPaymentPrintSlip
    {
        internal static void Print(PaymentCollection payments, IFiscal fiscal, int slipNo)
        {
            // A null collection prints nothing. Null payments inside it are not checked.
            if (payments == null)
                return;

            foreach (Payment payment in payments)
            {
                Print(payment, fiscal, slipNo);
            }
        }

        internal static void Print(Payment payment, IFiscal fiscal, int slipNo)
        {
            // Payments without a slip manager print nothing.
            if (payment.SlipReceiptPrintManager != null)
            {
                // Copy numbers 1 through slipNo go to PrintSlip. For example, slipNo 2 prints
                // copies 1 and 2, while 0 or a negative value prints none.
                for (int i = 1; i <= slipNo; i++)
                {
                    // A non-null return is what triggers the state check. The transaction state is
                    // queried first, then HasDocument is read.
                    if (fiscal.PrintNonFiscalReceipt(null, payment.SlipReceiptPrintManager.PrintSlip(i)) != null)
                    {
                        Albeno.Pos.Logger.Log.Info("Skipping document if necessary.");
                        FiscalTransactionState fiscalState = new FiscalTransactionState();
                        fiscal.GetFiscalTransactionState(fiscalState);
                        if (fiscal.HasDocument)
                        {
                            Albeno.Pos.Logger.Log.Debug("Opened document has been found. Skipping document.");
                            fiscal.CloseNonFiscalReceipt();
                        }
                    }
                }
            }
        }

        internal static void Print(INonFiscalPrintManager printSlip, IFiscal fiscal, int slipNo)
        {
            if (printSlip != null)
            {
                // The copy loop and open-document handling match the Payment overload, but take
                // the print manager directly.
                for (int i = 1; i <= slipNo; i++)
                {
                    if (fiscal.PrintNonFiscalReceipt(null, printSlip.PrintSlip(i)) != null)
                    {
                        Albeno.Pos.Logger.Log.Info("Skipping document if necessary.");
                        FiscalTransactionState fiscalState = new FiscalTransactionState();
                        fiscal.GetFiscalTransactionState(fiscalState);
                        if (fiscal.HasDocument)
                        {
                            Albeno.Pos.Logger.Log.Debug("Opened document has been found. Skipping document.");
                            fiscal.CloseNonFiscalReceipt();
                        }
                    }
                }
            }
        }
    }
}
