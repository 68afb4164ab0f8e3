using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Picks one of the forced discount's percentages for the item; DiscountPercentage is 0 when
    /// the cashier leaves without choosing.
    /// </summary>
    class ForcedDiscountPercentage : ChoiceDialog
    {
        public ForcedDiscountPercentage(IEnumerable<DiscountForcedPercentageConfiguration> percentages, string header, string itemName)
        {
            this.header.Buffer = header;
            this.Text = itemName;
            foreach (DiscountForcedPercentageConfiguration percentage in percentages)
            {
                AddChoice(percentage.ProcenatPopusta.ToString(Formats.Digits.Local), string.Format("{0} %  {1}", percentage.ProcenatPopusta.ToString("N2", Formats.Digits.Local), itemName));
            }
        }

        public decimal DiscountPercentage
        {
            get
            {
                if (Result != ThreeStateResultType.Ok || SelectedCode == null)
                {
                    return 0;
                }
                return decimal.Parse(SelectedCode, Formats.Digits.Local);
            }
        }
    }
}
