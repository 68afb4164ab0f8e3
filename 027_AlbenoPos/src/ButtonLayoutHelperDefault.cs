namespace Albeno.Pos
{
    using System.Drawing;
    using System.Windows.Forms;
    using Devices;
    using UI.Forms;

    using Albeno.Pos.Hosts;

    /// <summary>
    /// Button layout helper.  
    /// </summary>
    internal class ButtonLayoutHelperDefault : IButtonLayoutHelper
    {
        /// <summary>
        /// Held only to read the point's static settings when the button visibility is set.
        /// </summary>
        private Host host;

        /// <summary>
        /// Button layout helper for seting visibiliti for buttons in standard mode.   
        /// </summary>
        /// <param name="host">Host.</param>
        internal ButtonLayoutHelperDefault(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// Button layout helper Initialize.   
        /// </summary>
        public void ButtonLayoutHelperInitialize()
        {
        }

        /// <summary>
        /// Button layout helper EndInitialize
        /// </summary>
        public void EndInitialize()
        {
        }

        /// <summary>
        /// Set buttons enabled.
        /// </summary>
        /// <param name="name">Button name.</param>
        /// <param name="enabled">Enabled.</param>
        public void SetButtonEnabled(string name, bool enabled)
        {
        }

        /// <summary>
        /// Set buttons visible.
        /// </summary>
        /// <param name="name">Button name.</param>
        /// <param name="visible">Visible.</param>
        public void SetButtonVisible(string name, bool visible)
        {
        }

        /// <summary>
        /// Set button visibility.    
        /// </summary>
        /// <param name="buttonsController">Buttons controller class.</param>
        /// <param name="posTerminal">Pos terminal.</param>
        /// <param name="master">Master.</param>
        /// <param name="buttonAdditional">Midle panel.</param>
        public void SetButtonVisibility(AdditionalButtonsController buttonsController, IPosTerminal posTerminal, Master master, Control buttonAdditional)
        {
            // The master form and middle panel are not used in this mode; only the controller's
            // buttons are changed.
            SetButtonVisibility(buttonsController, posTerminal);
        }

        /// <summary>
        /// Set button visibility.    
        /// </summary>
        /// <param name="buttonsController">Buttons controller class.</param>
        /// <param name="posTerminal">Pos terminal.</param>
        private void SetButtonVisibility(AdditionalButtonsController buttonsController, IPosTerminal posTerminal)
        {
            // The best-before scales discount button shows only when the point's static item for
            // it is a positive integer; zero or a lower value hides it.
            buttonsController.GetButton(AdditionalButtonType.EnableDiscountBestBeforeScales).Visible = host.User.Point.StaticItems.GetInteger(StaticItemType.EnableButtonSnizenoRinfuz) > 0;
            // Cover, drawer and trade item search buttons are always hidden in the default layout,
            // whatever the point settings say.
            buttonsController.GetButton(AdditionalButtonType.Cover).Visible = false;
            buttonsController.GetButton(AdditionalButtonType.Drawer).Visible = false;
            buttonsController.GetButton(AdditionalButtonType.SearchTradeItems).Visible = false;
        }

        /// <summary>
        /// Set label alert frame visible false.
        /// </summary>
        /// <param name="pageStart">Main panel.</param>
        /// <param name="client">Client.</param>
        /// <param name="child">Control.</param>
        /// <param name="visible">Visible.</param>
        public void SetLabelAlertFrame(Panel pageStart, Size client, Control child, bool visible)
        {
        }

        /// <summary>
        /// Set additionalButtonEnabled.
        /// </summary>
        /// <param name="additionalButtonType">Additional button type.</param>
        /// <returns>True/false.</returns>
        public bool SetAdditionalButtonEnabled(AdditionalButtonType additionalButtonType)
        {
            // Always false here, so no additional button type is reported as enabled in the
            // default layout.
            return false;
        }

        /// <summary>
        /// Set button Enabled value.
        /// </summary>
        /// <param name="enabled">Enabled.</param>
        /// <returns>True/false.</returns>
        public bool SetButtonEnabledValue(bool enabled)
        {
            // Always false whatever value is passed, so callers cannot use this to enable buttons
            // in the default layout.
            return false;
        }
    }
}
