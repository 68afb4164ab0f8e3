/*
 * Holds the settings of a group-based conditioned discount: a minimal amount, a percent, and
 * loyalty conditioning with series and club card lists. It also holds an application type and
 * lists of condition groups, scale items and application groups. Every scalar has a setter and
 * starts at its type's default, and each of the five lists is created empty and filled through the
 * reference its getter returns. ConditionedDiscountByGroupsApplyOnApplicationReceiptModifier walks
 * Applications and Conditions when applying the discount.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Discounts
{
    internal class ConditionedDiscountByGroups
  {
    private int id;
    private decimal minimalAmount;
    private bool loyaltyConditioned;
    private readonly IList<string> loyaltySeries;
    private readonly IList<string> loyaltyClubCards;
    private decimal percent;
        private ConditionedDiscountByGroupsApplicationType application;
    private readonly IList<ConditionedDiscountGroup> conditions;
    private readonly IList<ConditionedDiscountScaleItem> scale;
    private readonly IList<ConditionedDiscountApplicationGroup> applications;

    public ConditionedDiscountByGroups()
    {
      this.loyaltySeries = new List<string>();
      this.loyaltyClubCards = new List<string>();

      this.conditions = new List<ConditionedDiscountGroup>();
      this.scale = new List<ConditionedDiscountScaleItem>();
      this.applications = new List<ConditionedDiscountApplicationGroup>();
    }

    public decimal MinimalAmount
    {
      get { return this.minimalAmount; }
      set { this.minimalAmount = value; }
    }

    public bool LoyaltyConditioned
    {
      get { return this.loyaltyConditioned; }
      set { this.loyaltyConditioned = value; }
    }

    public IList<string> LoyaltySeries
    {
      get { return this.loyaltySeries; }
    }

    public IList<string> LoyaltyClubCards
    {
      get { return this.loyaltyClubCards; }
    }

    public decimal Percent
    {
      get { return percent; }
      set { percent = value; }
    }

        public ConditionedDiscountByGroupsApplicationType Application
    {
      get { return application; }
      set { application = value; }
    }

    /// <summary>
    /// Condition groups whose trade items must be on the bill; GetGroup returns the first group
    /// listing a given trade item id, so the order of this list decides which group wins.
    /// </summary>
    public IList<ConditionedDiscountGroup> Conditions
    {
      get { return this.conditions; }
    }

    public IList<ConditionedDiscountScaleItem> Scale
    {
      get { return this.scale; }
    }

    public IList<ConditionedDiscountApplicationGroup> Applications
    {
      get { return this.applications; }
    }

    public int Id
    {
      get { return id; }
      set { id = value; }
    }
  }
}
