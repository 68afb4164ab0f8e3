/*
 * Implements ISecondaryDisplay with empty methods, so callers can use one interface when no second
 * display is wanted and every call does nothing.
 */
using Albeno.Displays.Ocd.Client;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    internal class SecondDisplayNone : ISecondaryDisplay
    {
        public void DisplayBack(Draft drafts, string currency, int current)
        {
        }

        public void Show(Screen secondaryFormScreen)
        {
        }

        public void Display(string buffer, string price, string count, string amount, string paid, string total, string back)
        {
        }
    }
}
