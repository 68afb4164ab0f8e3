namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// Holds a payment method id and name; both are fixed after construction.
    /// </summary>
    class PaymentMethodsWebCredit
    {
        private readonly int id;
        private readonly string name;

        public PaymentMethodsWebCredit(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public int Id
        {
            get
            {
                return id;
            }
        }
    }
}
