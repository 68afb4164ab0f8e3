namespace Albeno.Pos.UI.Controls
{
    using Brushes = Albeno.Pos.UI.Graphics.Brushes;
    using Fonts = Albeno.Pos.UI.Graphics.Fonts;

    /// <summary>
    /// Picks the brush and font for each value text of a receipt row and has the row display draw
    /// it: black for a live line (the amount bold), gray for a voided one (true), blue for the
    /// count a Kpos2 batch holds, red for the draft's (discounted) values, which are drawn only
    /// when the row has them.
    /// </summary>
    internal class ReceiptDraftHelper
    {
        private readonly IReceiptItemDraftDisplay display;

        public ReceiptDraftHelper(IReceiptItemDraftDisplay display)
        {
            this.display = display;
        }

        public void PrimaryCountTextNotKpos2Locked(bool voided)
        {
            display.PrimaryCountTextNotKpos2Locked(voided ? Brushes.GrayDark : Brushes.Black, Fonts.Regular8);
        }

        public void SecondaryCountTextNotKpos2Locked(bool voided)
        {
            if (display.HasSecondaryValues)
            {
                display.SecondaryCountTextNotKpos2Locked(voided ? Brushes.GrayDark : Brushes.Red, Fonts.Regular8);
            }
        }

        public void PrimaryCountTextKpos2Locked(bool voided)
        {
            display.PrimaryCountTextKpos2Locked(voided ? Brushes.GrayDark : Brushes.Blue, Fonts.Regular8);
        }

        public void SecondaryCountTextKpos2Locked(bool voided)
        {
            if (display.HasSecondaryValues)
            {
                display.SecondaryCountTextKpos2Locked(voided ? Brushes.GrayDark : Brushes.Red, Fonts.Regular8);
            }
        }

        public void PrimaryPriceText(bool voided)
        {
            display.PrimaryPriceText(voided ? Brushes.GrayDark : Brushes.Black, Fonts.Regular8);
        }

        public void PrimaryAmountText()
        {
            display.PrimaryAmountText(Brushes.Black, Fonts.Bold8);
        }

        public void SecondaryPriceText(bool voided)
        {
            if (display.HasSecondaryValues)
            {
                display.SecondaryPriceText(voided ? Brushes.GrayDark : Brushes.Red, Fonts.Regular8);
            }
        }
    }
}
