/*
 * Maps each value application type to one applicator instance, built once in the constructor.
 * Create looks the type up in the dictionary: a type without an entry throws KeyNotFoundException,
 * and each call for a type returns the same object.
 */
using System.Collections.Generic;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos.Discounts
{
    class DiscountApplicatorFactory
    {
        private readonly IDictionary<ValueApplicationType, IDiscountApplicator> applicators;

        public DiscountApplicatorFactory()
        {
            applicators = new Dictionary<ValueApplicationType, IDiscountApplicator>();
            applicators.Add(ValueApplicationType.Percent, new PercentDiscountApplicator());
            applicators.Add(ValueApplicationType.DiscountAmount, new DiscountAmountDiscountApplicator());
            applicators.Add(ValueApplicationType.PriceAmount, new PriceAmountDiscountApplicator());
            applicators.Add(ValueApplicationType.RedemptionPrice, new PriceRedemptionDiscountApplicator());
            applicators.Add(ValueApplicationType.RedemptionAmount, new DiscountAmountRedemptionDiscountApplicator());
        }

        public IDiscountApplicator Create(ValueApplicationType valueApplication)
        {
            return applicators[valueApplication];
        }
    }
}
