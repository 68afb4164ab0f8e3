namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Picks how many of the line's whole pieces (1 to count) get the forced discount; Kolicina is
    /// 0 when the cashier leaves without choosing.
    /// </summary>
    class ForcedDiscountQuantity : ChoiceDialog
    {
        public ForcedDiscountQuantity(decimal count, string header)
        {
            this.header.Buffer = header;
            for (int i = (int)count; i >= 1; i--)
            {
                AddChoice(i.ToString(), i.ToString());
            }
        }

        public decimal Kolicina
        {
            get
            {
                if (Result != ThreeStateResultType.Ok || SelectedCode == null)
                {
                    return 0;
                }
                return int.Parse(SelectedCode);
            }
        }
    }
}
