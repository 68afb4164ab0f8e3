/*
 * Reads a card through the Cards dialog and checks its activation status with host.Carder. If the
 * card is not yet active, it asks the cashier whether to activate it and calls ActivateCard. It
 * then loads the card and opens CardsInsert with the fiscal device. The activation branch follows
 * the same steps as CarderServiceManage.InternalCardsServerCardActivate, but it works on the card
 * picked in the dialog and reports its own errors. owner.Buffer is set to null while the flow runs
 * and set back to owner on each exit path, including every early return.
 */
namespace Albeno.Pos
{
    using System.Drawing;
    using System.Windows.Forms;

    using Devices;
    using Albeno.Pos.Hosts;
    using UI;
    using UI.Forms;

    using Message = Albeno.Pos.UI.Forms.Message;

    /// <summary>
    /// Card insert.    
    /// </summary>
    internal class CardInsert : ICardInsert
    {
        internal readonly Master owner;
        internal readonly Host host;

        internal CardInsert(Host host, Master owner)
        {
            this.host = host;
            this.owner = owner;
        }

        /// <summary>
        /// Insert service card.  
        /// </summary>
        /// <param name="fiscal">Fiscal device.</param>
        public void Insert(IFiscal fiscal)
        {
            Cards cards = Cards.Show(owner);
            owner.Refresh();
            owner.Buffer = null;
            // Any dialog result other than OK skips everything else and only restores owner.Buffer
            // at the end.
            if (DialogResult.OK == cards.DialogResult)
            {
                CardsServer.Card cardsServer = new CardsServer.Card();
                Wait wait = Wait.Show(Strings.List[166]);
                bool activateCard = true;
                // The rights argument is true only when the user's rights contain key 21 with a
                // true value. The last argument is true only when the EnableLoyaltyCardActivation
                // static item equals 1. A status of 100 skips the whole activation block, 0 leads
                // to the activation prompt, and any other value is shown as an error.
                int cardActivation = host.Carder.GetCardStatusActivate(cards.Card, null, false, host.User.Rights.Contains(21) && (bool)host.User.Rights[21], cardsServer, 4257, 0, 0, host.User.Point.StaticItems.GetInteger(StaticItemType.EnableLoyaltyCardActivation) == 1);
                if (cardActivation != 100)
                {
                    if (cardActivation == 0)
                    {
                        // Each failure branch closes wait itself, because the main path closes it
                        // only after Carder.Get.
                        wait.Close();
                        ThreeStateResultType dialogResult;
                        Permit permit = new Permit(Strings.List[652], string.Empty, true);
                        permit.EnableSpecial(648);
                        permit.CustomButtonText(130, 649);
                        permit.StartPosition = FormStartPosition.CenterScreen;
                        permit.ShowDialog(owner);
                        dialogResult = permit.Result;
                        if (dialogResult == ThreeStateResultType.Cancel)
                        {
                            owner.Buffer = owner;
                            Logger.Log.InfoFormat("Internal card activation canceled. name {0}, id {1}", cardsServer.User.Name, cardsServer.Ptr);
                            return;
                        }

                        // Special still activates the card but clears activateCard. After the
                        // success alert the card is then neither loaded nor passed to CardsInsert,
                        // and the alert leaves out the extra Strings.List[653] line.
                        if (dialogResult == ThreeStateResultType.Special)
                        {
                            activateCard = false;
                        }

                        // Both the default and the Special answers reach this call, and only a
                        // return of 0 counts as success.
                        int codeActivation = host.Carder.ActivateCard(1, cardsServer.User.Fk_St_201, cardsServer.User.Fk_Id, 4257);
                        if (codeActivation == 0)
                        {
                            string message = Strings.List[651] + "\n\n" + Strings.List[654] + (cardsServer.User != null ? ": " + cardsServer.User.Name : string.Empty);

                            if (activateCard)
                            {
                                message += "\n\n" + Strings.List[653];
                            }

                            MessageAlert.Show(owner, message, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28));
                        }
                        else
                        {
                            // Codes above 100 are used directly as indexes into Strings.List. For
                            // example, code 412 shows Strings.List[412], while codes from 1 to 100
                            // and negative codes show the generic text at 650.
                            if (codeActivation > 100)
                            {
                                Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[codeActivation]);
                            }
                            else
                            {
                                Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[650]);
                            }

                            owner.Buffer = owner;
                            Logger.Log.InfoFormat("Internal card activation canceled. error no {0}", codeActivation);
                            return;
                        }
                    }
                    else
                    {
                        wait.Close();
                        if (cardActivation > 100)
                        {
                            Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[cardActivation]);
                        }
                        else
                        {
                            Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[179]);
                        }

                        owner.Buffer = owner;
                        Logger.Log.InfoFormat("Internal card activation canceled. error no {0}", cardActivation);
                        return;
                    }
                }

                // A new card object and a cleared host.Carder.Card are used, so Carder.Get does
                // not start from the objects filled by the status check.
                cardsServer = new CardsServer.Card();
                host.Carder.Card = null;
                if (activateCard)
                {
                    string info = host.Carder.Get(cards.Card, null, false, host.User.Rights.Contains(21) && (bool)host.User.Rights[21], cardsServer);
                    wait.Close();
                    // A null info string is treated as success; any other value is the text shown
                    // in the error message.
                    if (info == null)
                    {
                        MessageAlertDisplay.MessageAlertDisplayCarderInfo(owner, cardsServer, host.User.Point.Sector.Unit.Name);
                        CardsInsert.Show(owner, host, host.Carder.Card, fiscal);
                    }
                    else
                    {
                        Message.Show(owner, Strings.List[0], Strings.List[293], info);
                    }
                }

                // Cleared after CardsInsert returns, so no card stays loaded on host.Carder once
                // the flow ends.
                host.Carder.Card = null;
            }

            owner.Buffer = owner;
        }
    }
}
