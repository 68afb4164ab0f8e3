/*
 * Checks a card's activation status through host.Carder. When the status calls for it, asks the
 * cashier whether to activate the card, calls ActivateCard, and reports the outcome as a
 * CardsServerActivation. The wait form is closed right after the status call, so no dialog that
 * follows appears under it. Callers get Ok when no activation was needed or when the full option
 * succeeded. They get ActivateOnly when the Special answer succeeded, and Cancel on refusal or on
 * any error.
 */
namespace Albeno.Pos
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using UI;
    using UI.Forms;

    using Albeno.Pos.Hosts;
    using Albeno.Pos.UI.Forms;
    using Albeno.Pos.CardsServer;

    using Message = Albeno.Pos.UI.Forms.Message;

    /// <summary>
    /// Card service manage.   
    /// </summary>
    internal class CarderServiceManage
    {
        /// <summary>
        /// Parent window for every dialog and message shown here.
        /// </summary>
        private readonly IWin32Window owner;
        private readonly Host host;

        /// <summary>
        /// Initializes a new instance of the CarderServiceManage class.   
        /// </summary>
        /// <param name="owner">Container.</param>
        /// <param name="host">Host.</param>
        internal CarderServiceManage(IWin32Window owner, Host host)
        {
            this.owner = owner;
            this.host = host;
        }

        /// <summary>
        /// Cards service card activate.
        /// </summary>
        /// <param name="cardId">Card id.</param>
        /// <param name="alter">Alter.</param>
        /// <param name="manual">Manual.</param>
        /// <returns>ICards service card activate.</returns>
        internal CardsServerActivation InternalCardsServerCardActivate(Guid cardId, string alter, bool manual)
        {
            // The check keeps the message from being formatted when info logging is off.
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Closing bill using card. Master.Card({0}, {1}, {2}) invokation.", cardId, alter, manual);
            }

            CardsServer.Card card = new CardsServer.Card();
            Wait wait = Wait.Show(Strings.List[166]);

            // Starts as Ok and can change only to ActivateOnly; every failure returns Cancel
            // directly, so a status of 100 returns Ok unchanged.
            CardsServerActivation result = CardsServerActivation.Ok;

            // Unlike CardInsert, the rights argument is always true here, and the card id, alter
            // text and manual flag come from the caller. The last argument is true only when the
            // EnableLoyaltyCardActivation static item equals 1.
            int activation = host.Carder.GetCardStatusActivate(cardId, alter, manual, true, card, 4257, 0, 0, host.User.Point.StaticItems.GetInteger(StaticItemType.EnableLoyaltyCardActivation) == 1);

            wait.Close();
            if (activation != 100)
            {
                // Status 0 starts the activation prompt; any status other than 0 and 100 is
                // reported and returned as Cancel.
                if (activation == 0)
                {
                    ThreeStateResultType dialogResult;
                    // The cashier chooses among three answers: Cancel cancels, Special only
                    // activates the card, and the third activates the card and goes on with it.
                    Albeno.Pos.UI.Forms.Permit permit = new Albeno.Pos.UI.Forms.Permit(Strings.List[652], string.Empty, true);
                    permit.EnableSpecial(648);
                    permit.CustomButtonText(130, 649);
                    permit.StartPosition = FormStartPosition.CenterScreen;
                    permit.ShowDialog(owner);
                    dialogResult = permit.Result;
                    if (dialogResult == ThreeStateResultType.Cancel)
                    {
                        Logger.Log.InfoFormat("Internal card activation canceled. name {0}, id {1}", card.User.Name, card.Ptr);
                        return CardsServerActivation.Cancel;
                    }

                    if (dialogResult == ThreeStateResultType.Special)
                    {
                        result = CardsServerActivation.ActivateOnly;
                    }

                    // Runs for both the default and the Special answers, and a return of 0 is
                    // treated as success.
                    int codeActivation = host.Carder.ActivateCard(1, card.User.Fk_St_201, card.User.Fk_Id, 4257);
                    if (codeActivation == 0)
                    {
                        string message = Strings.List[651] + "\n\n" + Strings.List[654] + (card.User != null ? ": " + card.User.Name : string.Empty);

                        // The extra Strings.List[653] line is added only on the full path, not for
                        // ActivateOnly.
                        if (result == CardsServerActivation.Ok)
                        {
                            message += "\n\n" + Strings.List[653];
                        }

                        MessageAlert.Show(owner, message, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28));
                    }
                    else
                    {
                        // Codes above 100 index Strings.List directly. For example, code 120 shows
                        // Strings.List[120], while codes from 1 to 100 and negative codes fall
                        // back to Strings.List[650].
                        if (codeActivation > 100)
                        {
                           Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[codeActivation]);
                        }
                        else
                        {
                            Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[650]);
                           
                        }

                        Logger.Log.InfoFormat("Internal card activation canceled. error no {0}", codeActivation);
                        return CardsServerActivation.Cancel;
                    }
                }
                else
                {
                    // Same mapping as for the activation code, with Strings.List[179] as the
                    // fallback text.
                    if (activation > 100)
                    {
                        Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[activation]);
                    }
                    else
                    {
                        Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[179]);
                    }

                    Logger.Log.InfoFormat("Internal card activation canceled. error no {0}", activation);
                    return CardsServerActivation.Cancel;
                }
            }
            
            // Reached only when the status was 100 or when activation returned 0, giving Ok or
            // ActivateOnly.
            return result;
        }
    }
}
