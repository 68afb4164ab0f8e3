/*
 * Asks for numeric text in a modal TextDialog shown over Master, with the input length limited to
 * the given range. It returns the entered text, or string.Empty when the dialog does not end with
 * OK.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos.Hosts
{
    class TextDialogOnMasterGiftVoucher : ITextDialogInput
    {
        private readonly Master owner;
        private readonly string message;
        private readonly string title;
        private readonly int minInputRange;
        private readonly int maxInputRange;

        internal TextDialogOnMasterGiftVoucher(Master owner, string message, string title, int minInputRange, int maxInputRange)        {
            this.owner = owner;
            this.message = message;
            this.title = title;
            this.minInputRange = minInputRange;
            this.maxInputRange = maxInputRange;            
        }

        public string GetBuffer()
        {
            TextDialog textDialog = new TextDialog(message, title);
            textDialog.Keyboard = KeyboardType.Numeric;
            textDialog.SetInputLengthRange(minInputRange, maxInputRange);
            // owner.Buffer points at the dialog while it is open and is set back to owner after
            // ShowDialog returns.
            owner.Buffer = textDialog;
            textDialog.ShowDialog(owner);
            owner.Buffer = owner;

            string input = string.Empty;

            // Any result other than OK yields string.Empty, so an empty return covers a cancelled
            // dialog.
            if (textDialog.DialogResult != DialogResult.OK){
                return string.Empty;
            }

            input = textDialog.DialogText;
            return input;            
        }
    }
}
