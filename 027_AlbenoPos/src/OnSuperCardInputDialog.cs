/*
 * Collects a SuperCard number from the operator through one of two dialogs behind
 * IOnSuperCardInputDialog. The factory reads the point's special-characters prompt setting. It
 * picks the special scan dialog only when the new card model is active and that setting contains a
 * semicolon; otherwise it picks the default card dialog. Callers show the dialog with
 * OnShowDialog, then read the number from DialogResultText; Buffer exposes the form itself.
 */
using System;
using System.Linq;
using System.Text;
using Albeno.Pos.UI.Controls;
using System.Windows.Forms;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos
{
    class OnSuperCardInputDefault : IOnSuperCardInputDialog
    {
        string cardNumber = string.Empty;
        /// <summary>
        /// Created once in the constructor and reused by every OnShowDialog call on this object.
        /// </summary>
        Albeno.Pos.UI.Forms.CardDialog dialog;

        public OnSuperCardInputDefault()
        {                
            dialog = new Albeno.Pos.UI.Forms.CardDialog("Prijavite karticu skeniranjem barkoda \n(ili provlaćenjem magnetnog zapisa)", "Velsaren");
        }

        public System.Windows.Forms.DialogResult OnShowDialog(System.Windows.Forms.IWin32Window owner)
        {
            if (dialog == null)
                return System.Windows.Forms.DialogResult.Cancel;

            dialog.ShowDialog(owner);
            // The text is stored whichever way the dialog closed, so DialogResultText may hold
            // text from a cancelled entry.
            cardNumber = dialog.DialogText;
            return dialog.DialogResult;
        }
        public string DialogResultText
        {
            get
            {
                return this.cardNumber;
            }
        }
        public Albeno.Pos.UI.Forms.Base Buffer
        {
            get
            {
                return this.dialog;
            }
        }
    }

    class OnSuperCardInputSpecial : IOnSuperCardInputDialog
    {
        string cardNumber = string.Empty;
        ScanInputSpecial dialog;

        public OnSuperCardInputSpecial(string bufferConfiguration)
        {
            dialog = new ScanInputSpecial(new PromptOnSpecialList(bufferConfiguration));
        }

        public System.Windows.Forms.DialogResult OnShowDialog(System.Windows.Forms.IWin32Window owner)
        {
            if (dialog == null)
                return System.Windows.Forms.DialogResult.Cancel;

            dialog.ShowDialog(owner);

            var text = dialog.Buffer;

            // Empty input becomes Cancel whatever the dialog returned, and the previously stored
            // card number is kept.
            if (string.IsNullOrEmpty(text))
                return System.Windows.Forms.DialogResult.Cancel;

            cardNumber = text;
            return dialog.DialogResult;
        }
        public string DialogResultText
        {
            get
            {
                return this.cardNumber;
            }
        }
        public Albeno.Pos.UI.Forms.Base Buffer
        {
            get
            {
                return this.dialog;
            }
        }
    }

    class OnSuperCardInputDialogfactory
    {
        internal IOnSuperCardInputDialog Create(Host host)
        {
            string bufferConfiguration = host.User.Point.StaticItems.GetString(StaticItemType.SpecialCharactersOnPrompt);
            // This call caches the model answer in LoyaltySuperCardConfiguration, so later factory
            // calls follow the first reading.
            var isLoyltyCardActiveNewModel = LoyaltySuperCardConfiguration.LoyaltyCardActivateNewModel(host);

            if (
                   isLoyltyCardActiveNewModel
                   && bufferConfiguration.Contains(';')
               )
            {
                return new OnSuperCardInputSpecial(bufferConfiguration);
            }
            else
            {
                return new OnSuperCardInputDefault();
            }
        }
    }
}
