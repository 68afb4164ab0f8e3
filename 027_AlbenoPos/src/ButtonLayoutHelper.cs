/*
 * Contract for button layout, selected by ButtonLayoutHelperType. It addresses buttons by string
 * name, sets their visibility from a controller, terminal and master, places an alert label inside
 * a panel, and turns an additional button type or an enabled flag into a Boolean.
 */
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    internal enum ButtonLayoutHelperType
    {
        Default,
        TorlevikShorts
    }

    internal interface IButtonLayoutHelper
    {
        void ButtonLayoutHelperInitialize();
        void EndInitialize();
        void SetButtonEnabled(string name, bool enabled);
        void SetButtonVisible(string name, bool visible);
        void SetButtonVisibility(AdditionalButtonsController buttonsController, IPosTerminal posTerminal, Master master, Control buttonAdditional);
        void SetLabelAlertFrame(Panel pageStart, System.Drawing.Size client, Control child, bool visible);
        bool SetAdditionalButtonEnabled(AdditionalButtonType additionalButtonType);
        bool SetButtonEnabledValue(bool enabled);
    }
}
