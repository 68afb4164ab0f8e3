/*
 * Holds validators for a payment list: the default one never reports an error, and the on-close
 * one rejects payments whose total exceeds a fixed amount.
 */
using Albeno.Pos.UI;

namespace Albeno.Pos.ProfitApp
{
    internal class PaymentTotalValidateDefault : IPaymentListValidator
    {
        public Errors Validate(PaymentCollection payments)
        {
            return null;
        }
    }

    internal class PaymentTotalValidateOnClose : IPaymentListValidator
    {
        private readonly decimal total;

        internal PaymentTotalValidateOnClose(decimal total)
        {
            this.total = total;
        }

        public Errors Validate(PaymentCollection payments)
        {
            // Equal totals pass: with 100 stored, payments of 100 pass and 100.01 fail. A null
            // list also passes.
            if (payments != null && payments.Total > this.total)
            {
                return new Errors("Ukupna plaćanja premašuju vrednost vaučera. Opcija nije dostupna");
            }
            return null;
        }
    }
}
