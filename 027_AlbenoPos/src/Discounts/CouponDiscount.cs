/*
 * Holds the settings of a coupon or points discount: an amount range, point value, optional point
 * cap, texts, display and print flags, loyalty series and club cards, and an optional additional
 * condition. ShowOnScreen and Print return false when their own flag is off and otherwise defer to
 * MessageDisplayCounter. That property may query the database once per discount id, and because
 * the query clears IdDiscount, read IdDiscount before either flag if it is needed.
 */
namespace Albeno.Pos.Discounts
{
  using System.Collections.Generic;

    using Albeno.Pos.Hosts;

    internal class CouponDiscount
  {
    /// <summary>
    /// Description starts as an empty string, while Text and AdditionalCondition stay null until
    /// set.
    /// </summary>
    private string description = string.Empty;
    private readonly AmountRange amountRange;
    private decimal pointValue;
    private int? maximumPoints;
    private string text;
    private bool showOnScreen;
    private bool print;
    private bool loyaltyConditioned;
    /// <summary>
    /// The amount range and both loyalty lists are created in the constructor and exposed without
    /// setters, so callers fill them in place and they are never null.
    /// </summary>
    private readonly IList<string> loyaltySeries;
    private readonly IList<string> loyaltyClubCards;
    private CouponDiscountAdditionalCondition additionalCondition;
    private bool recordItems;
    private bool issueCoupon;
    private bool issueMultipleCoupons;
    private bool showMainTextOnlyIfGainedPoints;
    private short onCountPrintSlip;
    private int idDiscount;
    private bool printingCode;
    private bool itemGroupByValue;

    private bool messageDisplayCounter;

    public CouponDiscount()
    {
      this.amountRange = new AmountRange();

      this.loyaltySeries = new List<string>();
      this.loyaltyClubCards = new List<string>();
    }

    public AmountRange AmountRange
    {
      get { return this.amountRange; }
    }

    public decimal PointValue
    {
      get { return this.pointValue; }
      set { this.pointValue = value; }
    }

    public int? MaximumPoints
    {
      get { return this.maximumPoints; }
      set { this.maximumPoints = value; }
    }

    public string Text
    {
      get { return this.text; }
      set { this.text = value; }
    }

    public string Description
    {
      get { return this.description; }
      set { this.description = value; }
    }

    /// <summary>
    /// With IdDiscount above zero and OnCountPrintSlip zero, the getter returns true without
    /// caching or clearing anything. With a nonzero OnCountPrintSlip it runs the stored procedure
    /// for that id, caches the first cell of the first row as a bool and sets IdDiscount to 0, so
    /// later reads return the cached value without a query. With IdDiscount at zero or below it
    /// returns the cached value, which is false by default.
    /// </summary>
    public bool MessageDisplayCounter
    {
      get
      {
        if (this.IdDiscount > 0)
        {
          if (this.OnCountPrintSlip == 0)
          {
            return true;
          }

          using (
            DataSetErrorInfo dsDb =
              Sql.KreirajDatasetErrorInfoPodaci("sp_GetAkcijaKuponPorukaBrojacStampe", new object[, ] { { "@pk_id", this.IdDiscount } }, false, "hubie"))
          {
            this.IdDiscount = 0;

            try
            {
              // A missing table or row, or a cell that is not a bool, throws into the catch and
              // leaves the counter false.
              this.messageDisplayCounter = (bool)dsDb.Tables[0].Rows[0][0];
            }
            catch
            {
              this.messageDisplayCounter = false;
            }
          }
        }

        return this.messageDisplayCounter;
      }

      set
      {
        this.print = value;
      }
    }

    public bool ShowOnScreen
    {
      get
      {
        if (this.showOnScreen == false)
        {
          return false;
        }

        return this.MessageDisplayCounter;
      }

      set { this.showOnScreen = value; }
    }

    public bool Print
    {
      get
      {
        if (this.print == false)
        {
          return false;
        }

        return this.MessageDisplayCounter;
      }

      set { this.print = value; }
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

    public CouponDiscountAdditionalCondition AdditionalCondition
    {
      get { return this.additionalCondition; }
      set { this.additionalCondition = value; }
    }

    public bool RecordItems
    {
      get { return this.recordItems; }
      set { this.recordItems = value; }
    }

    public bool IssueCoupon
    {
      get { return this.issueCoupon; }
      set { this.issueCoupon = value; }
    }

    public bool IssueMultipleCoupons
    {
      get { return this.issueMultipleCoupons; }
      set { this.issueMultipleCoupons = value; }
    }

    public bool ShowMainTextOnlyIfGainedPoints
    {
      get { return this.showMainTextOnlyIfGainedPoints; }
      set { this.showMainTextOnlyIfGainedPoints = value; }
    }

    public short OnCountPrintSlip
    {
      get { return this.onCountPrintSlip; }
      set { this.onCountPrintSlip = value; }
    }

    public int IdDiscount
    {
      get { return this.idDiscount; }
      set { this.idDiscount = value; }
    }

    public bool PrintingCode
    {
      get { return this.printingCode; }
      set { this.printingCode = value; }
    }

    public bool ItemGroupByValue
    {
      get { return this.itemGroupByValue; }
      set { this.itemGroupByValue = value; }
    }
  }
}
