/*
 * Chooses and runs the card-insert flow for a sale. CardInsertFactory.Create may first ask the
 * operator, through a three-button Permit dialog, whether to take the senior-card path, cancel, or
 * go on. It then returns CardInsertAlter when host.Carder.Alter is set, and CardInsert otherwise.
 * CardInsertAlter.Insert reads a card through the CardsAlter dialog and checks its activation
 * status with the card server. It offers to activate an inactive card, then loads the card and
 * opens CardsInsert.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Albeno.Pos.CardsServer;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Message = Albeno.Pos.UI.Forms.Message;

namespace Albeno.Pos
{
    #region Senior
    /// <summary>
    /// Card-insert flow used when the card server reports Alter; touch is passed through to the
    /// CardsAlter dialog.
    /// </summary>
    internal class CardInsertAlter : ICardInsert
    {
        /// <summary>
        /// Application code sent with both the activation-status query and the activation request,
        /// so both calls refer to the same card application.
        /// </summary>
        private const int CardApplication = 4257;
        private const int StatusSuccess = 100;
        private const int StatusNotActivated = 0;

        internal readonly Master owner;
        internal readonly Host host;
        internal readonly bool touch;

        internal CardInsertAlter(Host host, Master owner, bool touch)
        {
            this.host = host;
            this.owner = owner;
            this.touch = touch;
        }

        public void Insert(IFiscal fiscal)
        {
            CardsAlter x = CardsAlter.Show(owner, host, touch);
            // owner.Buffer is cleared here and set back to owner before every return below,
            // including the cancel and error branches.
            owner.Refresh();
            owner.Buffer = null;

            if (DialogResult.OK == x.DialogResult)
            {
                Card card = new Albeno.Pos.CardsServer.Card();
                Wait wait = Wait.Show(Strings.List[166]);
                // Stays true unless the operator picks the special button on the activation
                // prompt; when false, the card is activated but is neither loaded nor passed to
                // CardsInsert.
                bool activationPromptClicked = true;
                // Right 21 is read only when the user's rights contain key 21. The last argument
                // is true only when the point's EnableLoyaltyCardActivation item equals 1.
                int activationStatus = host.Carder.GetCardStatusActivate(Guid.Empty, x.Buffer, x.Manual, host.User.Rights.Contains(21) && (bool)host.User.Rights[21], card,
                                                                         CardApplication, 0, 0,
                                                                         host.User.Point.StaticItems.GetInteger(StaticItemType.EnableLoyaltyCardActivation) == 1);
                // Status 100 skips activation and goes straight to loading the card, 0 leads to
                // the activation prompt, and any other value is reported as an error.
                if (activationStatus != StatusSuccess)
                {
                    if (activationStatus == StatusNotActivated)
                    {
                        wait.Close();

                        // Three-way prompt: Negative cancels, Special activates without loading
                        // the card, and any other result activates and then goes on to loading.
                        Permit x1 = new Permit(Strings.List[652], string.Empty, true);
                        x1.EnableSpecial(648);
                        x1.CustomButtonText((int)ThreeStateResultType.Negative, 649);
                        x1.StartPosition = FormStartPosition.CenterScreen;
                        x1.ShowDialog(owner);

                        ThreeStateResultType result = x1.Result;
                        if (result == ThreeStateResultType.Negative)
                        {
                            owner.Buffer = owner;
                            Logger.Log.InfoFormat("Internal card activation canceled. name {0}, id {1}", card.User.Name, card.Ptr);
                            return;
                        }
                        else if (result == ThreeStateResultType.Special)
                        {
                            activationPromptClicked = false;
                        }
                        // Activation uses the user keys on the card object that was passed to the
                        // status query; only a result of 0 counts as success and shows the alert.
                        int activationResult = host.Carder.ActivateCard(1, card.User.Fk_St_201, card.User.Fk_Id, CardApplication);
                        if (activationResult == 0)
                        {
                            string message = Strings.List[651] +
                                             "\n\n" + Strings.List[654] + (card.User != null ? ": " + card.User.Name : string.Empty);

                            if (activationPromptClicked)
                            {
                                message += "\n\n" + Strings.List[653];
                            }
                            MessageAlert.Show(owner, message, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28));
                        }
                        else
                        {
                            // Codes above 100 are used directly as indexes into Strings.List for
                            // their message, and lower non-zero codes fall back to one fixed
                            // entry: 120 shows Strings.List[120], while 5 shows Strings.List[650].
                            if (activationResult > 100)
                                Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[activationResult]);
                            else
                                Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[650]);
                            owner.Buffer = owner;
                            Logger.Log.InfoFormat("Internal card activation canceled. error no {0}", activationResult);
                            return;
                        }

                    }
                    else
                    {
                        wait.Close();
                        // Same code-to-message rule as the activation error, with a different
                        // fallback entry.
                        if (activationStatus > 100)
                            Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[activationStatus]);
                        else
                            Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[179]);
                        owner.Buffer = owner;
                        Logger.Log.InfoFormat("Internal card activation canceled. error no {0}", activationStatus);
                        return;
                    }


                }

                // Carder.Card is cleared before Get and again after CardsInsert returns, so no
                // card from an earlier read is left on it.
                card = new Card();
                host.Carder.Card = null;
                if (activationPromptClicked)
                {
                    string getError = host.Carder.Get(Guid.Empty, x.Buffer, x.Manual, host.User.Rights.Contains(21) && (bool)host.User.Rights[21], card);
                    // The wait window is closed here only on the loading path; the activation
                    // branches close it themselves before showing their dialogs.
                    wait.Close();


                    // Get returns null on success and an error text otherwise, and that text is
                    // shown as it is.
                    if (getError == null)
                    {
                        MessageAlertDisplay.MessageAlertDisplayCarderInfo(owner, card, host.User.Point.Sector.Unit.Name);
                        CardsInsert.Show(owner, host, host.Carder.Card, fiscal);
                    }
                    else
                    {
                        Message.Show(owner, Strings.List[0], Strings.List[293], getError);
                    }
                }
                host.Carder.Card = null;
            }

            owner.Buffer = owner;
        }
    }
    #endregion
    /// <summary>
    /// No-op insert returned by the factory when the operator declines at the senior-card prompt,
    /// so callers can call Insert without a null check.
    /// </summary>
    internal class CardInsertCancel:ICardInsert
    {

        #region ICardInsert Members

        public void Insert(IFiscal fiscal)
        {
        }

        #endregion
    }

    internal class CardInsertFactory
    {
        internal ICardInsert Create(Host host, Master owner)
        {
            // The senior-card prompt appears only when the point has at least one loyalty-register
            // pattern and a non-empty EnableSeniorCardOnPrompt value; otherwise the choice goes
            // straight to the Alter check.
            if (host.User.Point.RegexLoyaltyRegisterPrompt != null && host.User.Point.RegexLoyaltyRegisterPrompt.Count > 0)
            {
                string enableseniorcardonprompt = host.User.Point.StaticItems.GetString(StaticItemType.EnableSeniorCardOnPrompt);
                if (!string.IsNullOrEmpty(enableseniorcardonprompt))
                {
                    Permit x = new Permit(Strings.List[953], string.Empty, true);
                    x.EnableSpecial(947);
                    x.CustomButtonText((int)ThreeStateResultType.Negative, 954);
                    x.StartPosition = FormStartPosition.CenterScreen;
                    x.ShowDialog(owner);
                    // Negative returns the no-op insert, Special returns CardInsertSenior, and any
                    // other result falls through to the normal selection below.
                    ThreeStateResultType result = x.Result;
                    if (result == ThreeStateResultType.Negative)
                    {
                        return new CardInsertCancel();
                    }
                    if (result == ThreeStateResultType.Special)
                    {
                        return new CardInsertSenior(host, owner);
                    }
                }
            }
            if (host.Carder.Alter)
            {
                return new CardInsertAlter(host, owner, Base.Touch);
            }
            return new CardInsert(host, owner);
        }
    }
}
