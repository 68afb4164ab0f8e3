/*
 * Checks whether the change handed back exceeds the payment method's Back limit and builds display
 * messages when it does. The None variant never fails and returns empty messages.
 */
namespace Albeno.Pos.Hosts
{
    using System;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI;

    class PaymentMethodBackLimitControl : IPaymentMethodBackLimitControl
    {
        private PaymentMethod limit;
        private string msg = string.Empty;
        private string msgHeader = string.Empty;

        internal PaymentMethodBackLimitControl(PaymentMethod paymentMethod)
        {
            this.limit = paymentMethod;
        }

        /// <summary>
        /// Example: Back 500, totalUser 2000 and totalForCash 1200 give a change of 800, which is
        /// above 500, so it fails. Back 0 means no limit, and a change equal to the limit passes.
        /// The paymentMethod given to the constructor must be non-null because its Back is read
        /// here.
        /// </summary>
        public bool Failed(decimal totalUser, decimal totalForCash)
        {
            decimal maxKusur = limit.Back;

            if (maxKusur == 0)
            {
                maxKusur = decimal.MaxValue;
            }

            decimal kusur = totalUser - totalForCash;

            if (kusur > maxKusur)
            {
                this.msg = string.Format("{0}{1}[{2}]", Strings.List[888], Environment.NewLine, maxKusur.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull));
                // Msg is overwritten on each failure, but MsgHeader is appended to, so repeated
                // failures on one instance add a line each time.
                this.msgHeader += string.Format("{0}{2} = [{1}]", Environment.NewLine, kusur.ToString("N2", Albeno.Pos.Formats.Digits.LocalFull), Strings.List[889]);

                return true;
            }

            return false;
        }

        public string Msg
        {
            get { return this.msg; }
        }

        public string MsgHeader
        {
            get { return this.msgHeader; }
        }
    }

    class PaymentMethodBackLimitControlNone : IPaymentMethodBackLimitControl
    {
        public bool Failed(decimal totalUser, decimal totalForCash)
        {
            return false;
        }

        public string Msg 
        {
            get { return string.Empty; }
        }

        public string MsgHeader 
        {
            get { return string.Empty; }
        }
    }
}
