namespace Albeno.Pos
{
    /// <summary>
    /// Informacije o nacinu placanja za pribavljanje bodova za loyalty karticu
    /// </summary>
    class PaymentMethodLoyaltyInfo
    {
        /// <summary>
        /// The code and the points are fixed at construction. Only Tag can be changed later.
        /// </summary>
        private readonly string code;
        private readonly decimal points;

        private string tag;

        public PaymentMethodLoyaltyInfo(string code, decimal points)
        {
            this.code = code;
            this.points = points;
        }

        /// <summary>
        /// Sifra nacina placanja
        /// </summary>
        public string Code
        {
            get
            {
                return code;
            }
        }

        /// <summary>
        /// Broj pribavljenih poena za zadati nacin placanja
        /// </summary>
        public decimal Points
        {
            get
            {
                return points;
            }
        }

        public string Tag
        {
            get { return tag; }
            set { tag = value; }
        }
    }
}
