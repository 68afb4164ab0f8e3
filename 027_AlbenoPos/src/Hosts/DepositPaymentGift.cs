/*
 * Read-only grouping of a DepositPaymentGroup with the incoming and outgoing DepositPayment that
 * belong to it.
 */
namespace Albeno.Pos.Hosts
{
    class DepositPaymentGift
    {
        private readonly DepositPaymentGroup paymentGroup;
        private readonly DepositPayment paymentIn;
        private readonly DepositPayment paymentOut;

        /// <summary>
        /// The references are stored as given, with no null checks.
        /// </summary>
        internal DepositPaymentGift(DepositPaymentGroup paymentGroup, DepositPayment paymentIn, DepositPayment paymentOut)
        {
            this.paymentGroup = paymentGroup;
            this.paymentIn = paymentIn;
            this.paymentOut = paymentOut;
        }

        internal DepositPaymentGroup PaymentGroup { get { return this.paymentGroup; } }
        
        internal DepositPayment PaymentIn { get { return this.paymentIn; } }

        internal DepositPayment PaymentOut { get { return this.paymentOut; } }
    }
}
