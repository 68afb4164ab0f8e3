/*
 * Checks before a document refund that the drawer holds enough cash. Validate sums the totals of
 * payments whose Payment.Fiscal is PaymentType.Cash. It returns an Errors with Strings.List[868]
 * when deposit.Status is below that sum, and null otherwise. Non-cash payments are not checked.
 */
using System.Collections.Generic;
using Albeno.Pos.Devices;
using Albeno.Pos.UI;

namespace Albeno.Pos
{
    internal class RefundPaymentDepositDocumentStatus : IRefundPaymentDepositStatus
    {
        private readonly Albeno.Pos.Devices.Deposit deposit;

        private readonly IList<PaymentInfo> payments;

        internal RefundPaymentDepositDocumentStatus(Albeno.Pos.Devices.Deposit deposit, IList<PaymentInfo> payments)
        {
            this.deposit = deposit;
            this.payments = payments;
        }

        public Errors Validate()
        {
            decimal cashTotal = 0;

            foreach (PaymentInfo payment in payments)
            {
                if (payment.Payment.Fiscal == PaymentType.Cash)
                {
                    cashTotal = cashTotal + payment.Payment.Total;
                }
            }

            // Equality passes. Example: a Status of 100 with cash of 100 returns null, while cash
            // of 100.01 fails. With no cash payments the sum is 0, so only a negative Status
            // fails.
            if (deposit.Status < cashTotal)
            {
                Logger.Log.Debug("Deposit and cash payment in collection compare failed [deposit] ==> " + deposit.Status + " [cash] ==> " + cashTotal);
                return new Errors(Strings.List[868]);
            }

            return null;
        }
    }
}
