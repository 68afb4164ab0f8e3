/*
 * Holds one card payment line. Its type and name are fixed at construction, while Amount stays
 * settable so a caller can change it after the line is stored. CardPaymentParameters keys lines by
 * PaymentType, and changing Amount raises no change notification there.
 */
namespace Albeno.Pos
{
    internal class CardPaymentParameter
    {
        private readonly CardPaymentType paymentType;
        private readonly string name;
        private decimal amount;

        public CardPaymentParameter(CardPaymentType paymentType, string name, decimal amount)
        {
            this.paymentType = paymentType;
            this.name = name;
            this.amount = amount;
        }

        public CardPaymentType PaymentType
        {
            get
            {
                return paymentType;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public decimal Amount
        {
            get
            {
                return amount;
            }
            set
            {
                amount = value;
            }
        }
    }
}
