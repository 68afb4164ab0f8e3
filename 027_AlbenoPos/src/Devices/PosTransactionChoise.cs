/*
 * Shows the terminal's allowed transaction choices as a button dialog and returns the user's pick.
 * The choice list comes from PosTerminalValidator once, in the constructor, so every Choice call
 * offers the same set.
 */
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Devices
{
    class PosTransactionChoise
    {
        private Dictionary<PosTerminalButtonChoiceType, string> listOfChoise;
        internal PosTransactionChoise(IPosTerminal posTerminal)
        {
            IPosTerminalValidator validator = new PosTerminalValidator(posTerminal);
            this.listOfChoise = validator.PosTransactionChoiseList();
        }

        internal PosTerminalButtonChoiceType Choice(IWin32Window owner)
        {
            PosTerminalButtonChoiceType result;

            // Result is copied before the using block disposes the dialog, and the copy is what
            // the method returns.
            using (PosTerminalButtonChoice choise = new PosTerminalButtonChoice(listOfChoise, 931))
            {
                choise.ShowDialog(owner);
                result = choise.Result;
            }

            return result;
        }
    }
}
