/*
 * A cash-only fallback used when no ProfitApp share applies. It pays the whole total in cash to
 * the sector's cash account, or returns an empty collection when the total is zero or negative.
 */
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Forms
{
    class OnBacksProfitAppNull : IOnBacksPaymentCollection
    {
        private Host host;

        internal OnBacksProfitAppNull(Host host)
        {
            this.host = host;
        }

        public PaymentCollection GetPaymentCollection(decimal backsTotal)
        {
            PaymentCollection payments = new PaymentCollection();
            if (backsTotal > 0)
            {
                Payment payment = new Payment(host.User.Point.Sector.Cashs.Id, backsTotal, PaymentType.Cash);
                payments.Add(payment);
            }
            return payments;
        }
    }
}
