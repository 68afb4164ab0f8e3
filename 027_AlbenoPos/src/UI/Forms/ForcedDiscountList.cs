namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Picks the reason (configuration) of a forced discount; DiscountForcedConfiguration is null
    /// when the cashier leaves without choosing.
    /// </summary>
    class ForcedDiscountList : ChoiceDialog
    {
        private readonly DiscountForcedConfigurationCollection configurations;

        public ForcedDiscountList(DiscountForcedConfigurationCollection configurations, string header, string footer)
        {
            this.configurations = configurations;
            this.header.Buffer = header;
            this.Text = footer;
            for (int i = 0; i < configurations.Count; i++)
            {
                AddChoice(i.ToString(), ((DiscountForcedConfiguration)configurations[i]).RazlogNaziv);
            }
        }

        public DiscountForcedConfiguration DiscountForcedConfiguration
        {
            get
            {
                if (Result != ThreeStateResultType.Ok || SelectedCode == null)
                {
                    return null;
                }
                return (DiscountForcedConfiguration)configurations[int.Parse(SelectedCode)];
            }
        }
    }
}
