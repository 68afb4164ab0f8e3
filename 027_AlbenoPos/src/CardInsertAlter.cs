/*
 * Runs card insertion when the carder works in Alter mode. A CardsAlter dialog captures the card,
 * and the carder is asked for its activation status. An inactive card may be activated after the
 * operator confirms, and the card is then read and passed to CardsInsert.Show together with the
 * fiscal device. owner.Buffer is cleared while the flow runs and set back to owner on every normal
 * exit, and the Wait form opened before the status query is closed on each path.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI;
using Albeno.Pos.UI.Forms;
using Message = Albeno.Pos.UI.Forms.Message;

namespace Albeno.Pos
{
    /// <summary>
    /// Holds the host, owner form and touch flag given by CardInsertFactory; in this class touch is
    /// only passed on to CardsAlter.Show.
    /// </summary>
    internal class CardInsertAlter : ICardInsert
    {
        internal readonly Master owner;
        internal readonly Host host;
        internal readonly bool touch;

        internal CardInsertAlter(Host host, Master owner, bool touch)
        {
            this.host = host;
            this.owner = owner;
            this.touch = touch;
        }

        public void Insert(Devices.IFiscal fiscal)
        {
            // The returned form's DialogResult, Buffer and Manual drive everything below; when the
            // result is not OK nothing is queried and only owner.Buffer is restored.
            CardsAlter cardsAlter = CardsAlter.Show(owner, host, touch);

            owner.Refresh();

            // Cleared for the whole flow; each return below and the last line of the method set it
            // back to owner.
            owner.Buffer = null;

            if (DialogResult.OK == cardsAlter.DialogResult)
            {
                CardsServer.Card card = new CardsServer.Card();

                Wait wait = Wait.Show(Strings.List[166]);

                bool promptAccepted = true;

                // Show-info is passed only when the user holds CardsInsert_ShowInfo and its value
                // is true, and activation is requested only when the point's
                // EnableLoyaltyCardActivation item equals 1; the same 4257 value is passed to
                // ActivateCard below.
                int response = host.Carder.GetCardStatusActivate(Guid.Empty, cardsAlter.Buffer, cardsAlter.Manual, host.User.Rights.Contains(Rights.CardsInsert_ShowInfo) && (bool)host.User.Rights[Rights.CardsInsert_ShowInfo], card, 4257, 0, 0, host.User.Point.StaticItems.GetInteger(StaticItemType.EnableLoyaltyCardActivation) == 1);

                // A response of 100 skips this whole block and goes straight to the read with
                // promptAccepted still true; 0 leads to the activation prompt; any other value
                // ends the flow with an error.
                if (response != 100)
                {
                    if (response == 0)
                    {
                        wait.Close();

                        ThreeStateResultType permitResult;

                        Permit permit = new Permit(Strings.List[652], string.Empty, true);

                        permit.EnableSpecial(648);
                        permit.CustomButtonText(130, 649);
                        permit.StartPosition = FormStartPosition.CenterScreen;

                        // Cancel cancels without activating. Special activates but skips the card
                        // read that follows. Any other result activates and then reads.
                        permit.ShowDialog(owner);

                        permitResult = permit.Result;

                        if (permitResult == ThreeStateResultType.Cancel)
                        {
                            owner.Buffer = owner;

                            Logger.Log.InfoFormat("Internal card activation canceled. name {0}, id {1}", card.User.Name, card.Ptr);

                            return;
                        }
                        else if (permitResult == ThreeStateResultType.Special)
                        {
                            promptAccepted = false;
                        }

                        // Uses the user ids that the status query filled into card, so it relies
                        // on that query having run on this same card object.
                        int status = host.Carder.ActivateCard(1, card.User.Fk_St_201, card.User.Fk_Id, 4257);

                        if (status == 0)
                        {
                            // The user's name is appended only when card.User is set, and the
                            // closing line from entry 653 only when the read still follows.
                            string message = Strings.List[651] + "\n\n" + Strings.List[654] + (card.User != null ? ": " + card.User.Name : string.Empty);

                            if (promptAccepted)
                            {
                                message += "\n\n" + Strings.List[653];
                            }

                            MessageAlert.Show(owner, message, System.Drawing.Color.Black, System.Drawing.SystemColors.Control, System.Drawing.Color.FromArgb(195, 194, 184), System.Drawing.Color.FromArgb(107, 28, 28));
                        }
                        else
                        {
                            // Any non-zero status aborts: a value above 100 is used directly as an
                            // index into Strings.List, so status 305 shows Strings.List[305],
                            // while lower values show the generic entry 650.
                            if (status > 100)
                            {
                                Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[status]);
                            }
                            else
                            {
                                Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[650]);
                            }

                            owner.Buffer = owner;

                            Logger.Log.InfoFormat("Internal card activation canceled. error no {0}", status);

                            return;
                        }
                    }
                    else
                    {
                        wait.Close();

                        // Same rule as for activation, with 179 as the generic entry; a response
                        // above 100 needs a matching Strings.List entry.
                        if (response > 100)
                        {
                            Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[response]);
                        }
                        else
                        {
                            Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[179]);
                        }

                        owner.Buffer = owner;

                        Logger.Log.InfoFormat("Internal card activation canceled. error no {0}", response);

                        return;
                    }
                }

                // A fresh card object keeps the data from the status query out of the read.
                card = new CardsServer.Card();

                // Cleared before the read so CardsInsert.Show gets only what this read leaves in
                // host.Carder.Card, and cleared again afterwards so no card stays attached once
                // the flow ends.
                host.Carder.Card = null;

                // False only when the operator chose Special, so activation then ends with the
                // alert and no read.
                if (promptAccepted)
                {
                    string error = host.Carder.Get(Guid.Empty, cardsAlter.Buffer, cardsAlter.Manual, host.User.Rights.Contains(Rights.CardsInsert_ShowInfo) && (bool)host.User.Rights[Rights.CardsInsert_ShowInfo], card);

                    wait.Close();

                    // A null error means success; any returned text is shown as the error and
                    // CardsInsert is not opened.
                    if (error == null)
                    {
                        MessageAlertDisplay.MessageAlertDisplayCarderInfo(owner, card, host.User.Point.Sector.Unit.Name);

                        CardsInsert.Show(owner, host, host.Carder.Card, fiscal);
                    }
                    else
                    {
                        Message.Show(owner, Strings.List[0], Strings.List[293], error);
                    }
                }

                host.Carder.Card = null;
            }

            owner.Buffer = owner;
        }
    }
}
