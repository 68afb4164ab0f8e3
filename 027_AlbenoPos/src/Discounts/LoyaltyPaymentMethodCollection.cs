/*
 * Typed list of loyalty payment methods built on CollectionBase, with a rule for picking the
 * method whose protected amount applies.
 */
using System.Collections;
using System.Collections.Generic;
namespace Albeno.Pos.Discounts
{
    internal class LoyaltyPaymentMethodCollection : CollectionBase
    {
        public void Add(LoyaltyPaymentMethod method)
        {
            List.Add(method);
        }
        public LoyaltyPaymentMethod this[int index]
        {
            get
            {
                return (LoyaltyPaymentMethod)List[index];
            }
            set
            {
                List[index] = value;
            }
        }
        /// <summary>
        /// Keeps the highest point value and breaks ties with the smaller protected amount. It
        /// starts from a default with zero point value and zero protected amount, which is returned
        /// when no entry beats it.
        /// </summary>
        public LoyaltyPaymentMethod GetMethodForAmountProtectionCalculation()
        {
            LoyaltyPaymentMethod loyaltyPaymentMethod = new LoyaltyPaymentMethod("000", "Bez limita", 0m, 0m);
            foreach (LoyaltyPaymentMethod loyaltyPaymentMethod2 in List)
            {
                if (loyaltyPaymentMethod2.PointValue > loyaltyPaymentMethod.PointValue || (loyaltyPaymentMethod2.PointValue == loyaltyPaymentMethod.PointValue && loyaltyPaymentMethod2.ProtectedAmount < loyaltyPaymentMethod.ProtectedAmount))
                {
                    loyaltyPaymentMethod = loyaltyPaymentMethod2;
                }
            }
            return loyaltyPaymentMethod;
        }
    }
}
