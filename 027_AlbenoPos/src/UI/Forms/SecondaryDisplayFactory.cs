/*
 * Picks the secondary display from a flag: true gives SecondDisplay, and false gives
 * SecondDisplayNone, whose methods do nothing.
 */
using Albeno.Displays.Ocd.Client;
using System.Windows.Forms;

namespace Albeno.Pos.UI.Forms
{
    internal class SecondaryDisplayFactory
    {
        internal static ISecondaryDisplay Create(bool secondaryDisplay)
        {
            if (secondaryDisplay)
            {
                return new SecondDisplay();
            }
            return new SecondDisplayNone();
        }
    }
}
