/*
 * Checks before a bill refund that the drawer can cover the money being paid back. Validate sorts
 * the refund payments by Payment.Id: id 652 is skipped, ids 1 and 6 are summed for the drawer
 * check, id 101 is summed separately, and other ids are logged as unsupported. It returns an
 * Errors when an unsupported payment is flagged or the drawer balance is too low, and null when
 * the refund may proceed.
 */
using System;
using System.Collections.Generic;
using Albeno.Pos.Devices;
using Albeno.Pos.Formats;
using Albeno.Pos.UI;

namespace Albeno.Pos
{
    internal class RefundPaymentDepositDocumentBillStatus : IRefundPaymentDepositStatus
    {
        private readonly Deposit deposit;

        private readonly IList<PaymentInfo> payments;

        internal RefundPaymentDepositDocumentBillStatus(Deposit deposit, IList<PaymentInfo> payments)
        {
            this.deposit = deposit;
            this.payments = payments;
        }

        public Errors Validate()
        {
            decimal paymentsTotalsValid = 0;
            decimal paymentsAdvanceTotalsOther = 0;
            decimal paymentsNotSupportedTotals = 0;

            Logger.Log.Debug("(RefundPaymentDepositDocumentBillStatus) ==>  Validate method has been invoked");

            foreach (PaymentInfo payment in payments)
            {
                // Payments with id 652 count toward none of the totals.
                if (payment.Payment.Id == 652)
                {
                    continue;
                }
                if (payment.Payment.Id == 1 || payment.Payment.Id == 6)
                {
                    paymentsTotalsValid = paymentsTotalsValid + payment.Payment.Total;
                }
                else if (payment.Payment.Id == 101)
                {
                    paymentsAdvanceTotalsOther = paymentsAdvanceTotalsOther + payment.Payment.Total;
                }
                else
                {
                    Logger.Log.Debug(
                        "(RefundPaymentDepositDocumentBillStatus) ==> WARNING >> payment NOT supported " +
                        string.Format("payment: {0} - {1}, total: {2}", payment.Payment.Id, payment.Payment.Name, payment.Payment.Total));
                    paymentsNotSupportedTotals = payment.Payment.Total;
                }
            }
            // A positive value rejects the refund before the drawer balance is compared.
            if (paymentsNotSupportedTotals > 0)
            {
                Logger.Log.Debug("(RefundPaymentDepositDocumentBillStatus) ==> Total of not supported payment is " + paymentsNotSupportedTotals);
                return new Errors("Vrsta plaćanja korišćena u povratu nije podržana");
            }

            // Only ids 1 and 6 are compared, and equality passes. Example: a Status of 500.00
            // against payments of 300.00 (id 1) and 250.00 (id 6) totalling 550.00 fails. A total
            // of exactly 500.00 passes.
            if (deposit.Status < paymentsTotalsValid)
            {
                Logger.Log.Debug(
                    "(RefundPaymentDepositDocumentBillStatus) ==> ERROR >> " +
                    string.Format("{2}.Stanje u kasi: {0}, Povrat novca: {1}", deposit.Status.ToString("N2", Digits.LocalFull), paymentsTotalsValid.ToString("N2", Digits.LocalFull), Strings.List[868]));

                // The message starts with Strings.List[868] and shows both amounts on a new line,
                // formatted N2 with Digits.LocalFull.
                string error = string.Format(
                   "{3}.{0}Stanje u kasi: {1}, Povrat novca: {2}",
                   Environment.NewLine,
                   deposit.Status.ToString("N2", Digits.LocalFull),
                   paymentsTotalsValid.ToString("N2", Digits.LocalFull),
                   Strings.List[868]);
                return new Errors(error);
            }

            return null;
        }
    }
}
