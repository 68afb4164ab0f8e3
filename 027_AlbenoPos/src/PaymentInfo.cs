/*
 * Pairs a Payment with its display name, both fixed at construction. The four card and transaction
 * properties can be set afterwards and stay null or 0 until they are.
 */
namespace Albeno.Pos
{
    internal class PaymentInfo
    {
        private Payment payment;
        private string name;

        internal PaymentInfo(Payment payment, string name)
        {
            this.payment = payment;
            this.name = name;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public Payment Payment
        {
            get
            {
                return payment;
            }
        }

        internal string Transaction_ID { get; set; }
        internal int CardsId { get; set; }
        internal string CardsNumber { get; set; }
        internal string CardsName { get; set; }
    }
}
