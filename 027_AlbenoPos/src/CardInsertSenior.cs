/*
 * Asks the cashier for a senior card number of 1 to 5 alphanumeric characters and looks the card
 * up through host.Carder.Get. On success it shows the card details and opens CardsInsert; unlike
 * CardInsert, it runs no activation check first.
 */
namespace Albeno.Pos
{
    using Devices;
    using Albeno.Pos.Hosts;
    using UI;
    using UI.Forms;

    /// <summary>
    /// Insert senior card.    
    /// </summary>
    internal class CardInsertSenior : ICardInsert
    {
        internal readonly Master owner;
        internal readonly Host host;

        internal CardInsertSenior(Host host, Master owner)
        {
            this.host = host;
            this.owner = owner;
        }

        /// <summary>
        /// Insert senior card.    
        /// </summary>
        /// <param name="fiscal">Fiscal device.</param>
        public void Insert(IFiscal fiscal)
        {
            TextDialog dialog = new TextDialog("Broj penzionerske kartice", "Broj kartice");
            dialog.Keyboard = KeyboardType.Alphanumeric;
            dialog.SetInputLengthRange(1, 5);
            // The text dialog is held in owner.Buffer only while it is shown.
            owner.Buffer = dialog;
            dialog.ShowDialog(owner);
            owner.Buffer = owner;
            string dialogResult = string.Empty;
            if (dialog.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                dialogResult = dialog.DialogText;
            }

            // A cancelled dialog and an empty entry both end here with an alert, and owner.Buffer
            // has already been restored.
            if (string.IsNullOrEmpty(dialogResult))
            {
                MessageAlert.Show(owner, "Niste uneli broj penzionerske kartice."); 
                return;
            }

            owner.Buffer = null;
            Albeno.Pos.CardsServer.Card cardsServer = new Albeno.Pos.CardsServer.Card();
            host.Carder.Card = null;
            Wait wait = Wait.Show(Strings.List[166]);
            // Passes Guid.Empty as the card id and the typed number as the second argument.
            // CardInsert does the reverse, passing the dialog's card id and null.
            string info = host.Carder.Get(System.Guid.Empty, dialogResult, false, host.User.Rights.Contains(21) && (bool)host.User.Rights[21], cardsServer);
            wait.Close();

            // A null info string means the lookup succeeded; otherwise info is shown as the error
            // text.
            if (info == null)
            {
                MessageAlertDisplay.MessageAlertDisplayCarderInfo(owner, cardsServer, host.User.Point.Sector.Unit.Name);
                CardsInsert.Show(owner, host, host.Carder.Card, fiscal);
            }
            else
            {
                Message.Show(owner, Strings.List[0], Strings.List[293], info);
            }

            owner.Buffer = owner;
        }
    }
}
