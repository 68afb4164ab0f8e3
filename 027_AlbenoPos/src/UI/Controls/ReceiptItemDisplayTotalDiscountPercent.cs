using System;

namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// The total less the discount card's percent (worked out from the card's turnover tiers);
    /// the info tells the percent.
    /// </summary>
    internal class ReceiptItemDisplayTotalDiscountPercent : IReceiptItemDisplayTotalDiscount
    {
        private readonly decimal percent;

        public ReceiptItemDisplayTotalDiscountPercent(decimal percent)
        {
            this.percent = percent;
        }

        public decimal TotalWithBenefit(Draft _draft, decimal _total)
        {
            return Math.Round(_total * (100M - percent) / 100M, 2, MidpointRounding.AwayFromZero);
        }

        public string DiscountInfo
        {
            get { return "POPUST KARTICA: " + percent.ToString("N2", Albeno.Pos.Formats.Digits.Local) + "%"; }
        }
    }
}
