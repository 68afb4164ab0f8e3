/*
 * Maps each of five value application types to one applicator instance built in the constructor.
 * Create therefore returns the same shared applicator for every call with a given type. Any
 * unregistered type makes the dictionary indexer throw KeyNotFoundException.
 */
using System.Collections.Generic;
using Albeno.Pos;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos.Discounts
{
    internal class DiscountApplicatorFactory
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
