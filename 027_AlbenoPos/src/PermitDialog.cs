/*
 * Asks the user for permission with a Permit dialog, using the owner window, message and footer
 * fixed at construction. Result shows the dialog on each call and returns its answer.
 */
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    class PermitDialog : IPermitDialog
    {
        private IWin32Window owner;
        private string message;
        private string footer;
        internal PermitDialog(IWin32Window owner, string message, string footer)
        {
            this.owner = owner;
            this.message = message;
            this.footer = footer;
        }
        public bool Result()
        {
            return Permit.Show(owner, message, footer);
        }
    }
}
