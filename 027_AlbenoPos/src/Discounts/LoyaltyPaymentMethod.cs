/*
 * Immutable description of a loyalty payment method: its code and name, the payment amount worth
 * one point, and the protected amount left out of point counting. The constructor sets all four
 * values once.
 */
namespace Albeno.Pos.Discounts
{
    internal class LoyaltyPaymentMethod
    {
        private readonly string code;
        private readonly string name;
        /// <summary>
        /// Divisor in the point calculation, so paying 95 at 10 per point yields 9 points.
        /// </summary>
        private readonly decimal pointValue;
        private readonly decimal protectedAmount;
        public string Code
        {
            get
            {
                return code;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
        }
        public decimal PointValue
        {
            get
            {
                return pointValue;
            }
        }
        public decimal ProtectedAmount
        {
            get
            {
                return protectedAmount;
            }
        }
        public LoyaltyPaymentMethod(string code, string name, decimal pointValue, decimal protectedAmount)
        {
            this.code = code;
            this.name = name;
            this.pointValue = pointValue;
            this.protectedAmount = protectedAmount;
        }
    }
}
