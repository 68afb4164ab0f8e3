/*
 * Picks the QR handler only when the new-model flag is set and the input contains a semicolon;
 * otherwise the basic handler accepts the input as it is. With the flag false, the && operator
 * skips Contains, so a null input does not throw.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.ApiComponent;

namespace Albeno.Pos.UI
{
    internal class RegisterPromptOnSuperCard
    {
        internal IScanInputOnPromptSpecial CreateSuperCard(string input, bool newModelQrCode)
        {
           
            if (newModelQrCode && input.Contains(";"))
            {
                return new RegexSuperCardOnPromptSpecial(input);
            }
            else
            {
                return new LoyaltyRegisterPromptBasic(input);
            }
        }
    }
}
