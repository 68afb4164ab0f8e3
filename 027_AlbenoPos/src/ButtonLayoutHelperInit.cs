namespace Albeno.Pos
{
    using System.Drawing;
    using System.Windows.Forms;
    using Devices;
    using UI.Forms;

    /// <summary>
    /// Button layout helper.  
    /// </summary>
    internal class ButtonLayoutHelperInit : IButtonLayoutHelper
    {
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
            // The master form and middle panel are ignored; the layout is decided only from the
            // buttons controller.
            SetButtonVisibility(buttonsController, posTerminal);
        }

        /// <summary>
        /// Set button visibility.    
        /// </summary>
        /// <param name="buttonsController">Buttons controller class.</param>
        /// <param name="posTerminal">Pos terminal.</param>
        private void SetButtonVisibility(AdditionalButtonsController buttonsController, IPosTerminal posTerminal)
        {
            // In this layout every additional button is hidden, including the scales discount
            // button that the default layout can show.
            buttonsController.GetButton(AdditionalButtonType.EnableDiscountBestBeforeScales).Visible = false;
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
            // Always false, so no additional button counts as enabled while this layout is in use.
            return false;
        }

        /// <summary>
        /// Set button Enabled value.
        /// </summary>
        /// <param name="enabled">Enabled.</param>
        /// <returns>True/false.</returns>
        public bool SetButtonEnabledValue(bool enabled)
        {
            // Always false, matching the default layout helper.
            return false;
        }
    }
}
