/*
 * Before a receipt refund, checks only that the drawer balance is positive, without looking at the
 * refund amount. Validate returns an Errors with Strings.List[128] when deposit.Status is zero or
 * below, and null otherwise.
 */
using Albeno.Pos.UI;

namespace Albeno.Pos
{
    internal class RefundPaymentDepositReceiptStatus : IRefundPaymentDepositStatus
    {
        private readonly Albeno.Pos.Devices.Deposit deposit;

        internal RefundPaymentDepositReceiptStatus(Albeno.Pos.Devices.Deposit deposit)
        {
            this.deposit = deposit;
        }

        public Errors Validate()
        {
            if (deposit.Status <= 0)
            {
                Logger.Log.Debug("Deposit and cash payment in collection compare failed [deposit] (RefundPaymentDepositReceiptStatus) ==> status is " + deposit.Status);
                return new Errors(Strings.List[128]);
            }

            return null;
        }
    }
}
