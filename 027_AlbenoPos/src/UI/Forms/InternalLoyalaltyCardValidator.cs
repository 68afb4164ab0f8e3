/*
 * Implements the loyalty-card validator for an internally managed card server. It reads a card
 * through a dialog or a scanned buffer and asks host.Carder for the card's activation status. It
 * can activate the card after operator confirmation, and on success it records the card pointer
 * and its discounts. Identify, ActivateCard and IdentifyReceiptRecover each clear cardNumber and
 * owner.Buffer first, and set owner.Buffer back to owner before every return, so these fields are
 * shared with the Master form. The remaining interface members return fixed values, apart from the
 * replicator call and the discount reset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Albeno.Pos;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.Replicator;
using Albeno.Pos.UI.Controls;

namespace Albeno.Pos.UI.Forms
{
    internal class InternalLoyalaltyCardValidator : ILoyaltyCardValidator
    {
        private readonly Master owner;
        private readonly Host host;
        /// <summary>
        /// Null after each identification attempt starts; set only after a successful Get, to the
        /// card Ptr as invariant-culture text.
        /// </summary>
        private string cardNumber;
        private ILoyaltyCardConfiguration configuration;
        private IMasterShortCutsDisplayLoyalty shortsCutsDisplayLoyalty;
        private readonly IReplicatorManager replicatorManager;
        /// <summary>
        /// Replaced with a fresh instance by Identify, IdentifyReceiptRecover and
        /// DeactivateLoyaltyCardResponse, so discounts never carry over from an earlier card.
        /// </summary>
        private LoyaltyDiscounts loyaltyDiscounts = new LoyaltyDiscounts();

        /// <summary>
        /// Initialize runs inside the constructor, so host.User.Point.Sector.Unit and configuration
        /// must already be non-null when the validator is built.
        /// </summary>
        public InternalLoyalaltyCardValidator(Master owner, Host host, ILoyaltyCardConfiguration configuration, IMasterShortCutsDisplayLoyalty shortsCutsDisplayLoyalty, IReplicatorManager replicatorManager)
        {
            this.owner = owner;
            this.host = host;
            this.configuration = configuration;
            this.shortsCutsDisplayLoyalty = shortsCutsDisplayLoyalty;
            this.replicatorManager = replicatorManager;

            Initialize();
        }
        
        /// <summary>
        /// if Loyalty Gateway == Internal, force to use Loyalty card REQ:7305
        /// </summary>
        private void Initialize()
        {
            // Passes the connection string, timeout, the unit Ptr cast to int, the unit language
            // and the service path to the helper's internal-card setup.
            LoyaltyCardHelperUtil.LoyaltyCardHelper.InitializeInternalCardOnly(host.ConnectionString, configuration.TimeOutMillisec, (int)host.User.Point.Sector.Unit.Ptr, host.User.Point.Sector.Unit.Lang, configuration.LoyaltyServicePath);
        }

        /// <summary>
        /// In Alter mode, the alternate reader dialog yields a text buffer and a manual flag;
        /// otherwise the standard card dialog yields a Guid track. On OK, the card's activation
        /// status is queried. Status 100 goes straight to identification, 0 leads to an activation
        /// prompt, and any other value ends with an error. Returns true only when Get succeeds and
        /// the card's discounts have been loaded.
        /// </summary>
        public bool Identify()
        {
            cardNumber = null;
            owner.Buffer = null;
            loyaltyDiscounts = new LoyaltyDiscounts();
            Form result;
            Guid track = Guid.Empty;
            string alterTrack = null;
            bool manual = false;
            // Contains is checked before the indexer and the cast, so a missing right 21 simply
            // gives false.
            bool bufferRight = host.User.Rights.Contains(21) && (bool)host.User.Rights[21];

            if(host.Carder != null && host.Carder.Alter)
            {
                result = CardsAlter.Show(owner, host, Base.Touch);

                alterTrack = ((CardsAlter)result).Buffer;
                manual = ((CardsAlter)result).Manual;
            }
            else
            {
                result = Cards.Show(owner);
                track = ((Cards)result).Card;
            }

            if(Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Ideintfying internal card as loyalty, track = {0}, alterTrack = {1}, manual = {2}, bufferRight = {3}", track, alterTrack, manual, bufferRight);
            }

            // A cancelled dialog or a missing carder skips all of this and ends in the failure
            // return at the bottom.
            if(result.DialogResult == DialogResult.OK && host.Carder != null)
            {
                Albeno.Pos.CardsServer.Card card = new Albeno.Pos.CardsServer.Card();
                Wait wait = Wait.Show(Strings.List[166]);
                bool identifyMsg = true;
                // The last argument is true only when the EnableLoyaltyCardActivation static item
                // equals 1.
                int msgStatus = host.Carder.GetCardStatusActivate(track, alterTrack, manual, bufferRight, card, 4257, 0, 0, host.User.Point.StaticItems.GetInteger(StaticItemType.EnableLoyaltyCardActivation) == 1);
                if (msgStatus != 100)
                {
                    if(msgStatus == 0)
                    {
                        wait.Close();

                        ThreeStateResultType choice;
                        Permit method = new Permit(Strings.List[652], string.Empty, true);
                        method.EnableSpecial(648);
                        method.CustomButtonText(130, 649);
                        method.StartPosition = FormStartPosition.CenterScreen;
                        method.ShowDialog(owner);
                        choice = method.Result;
                        // Cancel aborts with false before anything is activated.
                        if (choice == ThreeStateResultType.Cancel)
                        {
                            owner.Buffer = owner;
                            Logger.Log.InfoFormat("Internal card activation canceled. name {0}, id {1}", card.User.Name, card.Ptr);
                            return false;
                        }
                        // Special still activates the card but sets identifyMsg to false. The Get
                        // below is then skipped, so Identify returns false after activating.
                        if (choice == ThreeStateResultType.Special)
                        {
                            identifyMsg = false;
                        }
                        // Uses the user keys that GetCardStatusActivate placed in card.User; a
                        // result of 0 means activation succeeded.
                        int statusCode = host.Carder.ActivateCard(1, card.User.Fk_St_201, card.User.Fk_Id, 4257);
                        if (statusCode == 0)
                        {
                            // Entry 653 is appended only when identification will follow, that is,
                            // when the operator did not choose Special.
                            string displayMsg = Strings.List[651] + "\n\n" + Strings.List[654] + ((card.User != null) ? ": " + card.User.Name : string.Empty);
                            if (identifyMsg)
                            {
                                displayMsg += "\n\n" + Strings.List[653];
                            }
                            MessageAlert.Show(owner, displayMsg, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28));
                        }
                        else
                        {
                            // Codes above 100 are used directly as Strings.List indexes for the
                            // message text. Any other non-zero code falls back to entry 650.
                            if (statusCode > 100)
                            {
                                Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[statusCode]);
                            }
                            else
                            {
                                Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[650]);
                            }
                            owner.Buffer = owner;
                            Logger.Log.InfoFormat("Internal card activation canceled. error no {0}", statusCode);
                            return false;
                        }
                    }
                    else
                    {
                        wait.Close();
                        // Same rule for the status: above 100 it indexes Strings.List, otherwise
                        // entry 179 is shown.
                        if (msgStatus > 100)
                        {
                            Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[msgStatus]);
                        }
                        else
                        {
                            Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[179]);
                        }
                        owner.Buffer = owner;
                        Logger.Log.InfoFormat("Internal card activation canceled. error no {0}", msgStatus);
                        return false;
                    }
                }
                // A fresh Card and a cleared host.Carder.Card make Get fill state for this read
                // only. The number and discounts are then read from host.Carder.Card, not from the
                // local card.
                card = new Albeno.Pos.CardsServer.Card();
                host.Carder.Card = null;
                if (identifyMsg)
                {
                    string error = host.Carder.Get(track, alterTrack, manual, bufferRight, card);

                    // When Special was chosen, wait was already closed before the prompt and this
                    // line is not reached.
                    wait.Close();

                    if(error == null)
                    {
                        MessageAlertDisplay.MessageAlertDisplayCarderInfo(owner, card, host.User.Point.Sector.Unit.Name);

                        cardNumber = host.Carder.Card.Ptr.ToString(CultureInfo.InvariantCulture);
                        loyaltyDiscounts.LoyaltyPtr = cardNumber;
                        // Each server discount is copied, with its type cast to the POS discount
                        // enum. The list starts empty because loyaltyDiscounts was replaced at the
                        // top.
                        foreach (Albeno.Pos.CardsServer.LoyaltyCardDiscount discount in host.Carder.Card.LoyaltyCardDiscounts)
                        {
                            loyaltyDiscounts.DiscountList.Add(new LoyaltyDiscount { DiscountType = (Pos.Discounts.DiscountType)discount.DiscountType, PtrDiscount = discount.PtrDiscount });
                        }

                        if(Logger.Log.IsDebugEnabled)
                        {
                            Logger.Log.DebugFormat("Internal card id = {0} has been successfully identified as loyalty.", cardNumber);
                        }
                        owner.Buffer = owner;
                        return true;
                    }
                    else
                    {
                        // A Get error is shown to the operator and control falls through to the
                        // failure return below.
                        Message.Show(owner, Strings.List[2], Strings.List[423], error);
                    }
                }
            }
            owner.Buffer = owner;
            Logger.Log.Debug("Internal card identification as loyalty has failed.");
            return false;
        }

        /// <summary>
        /// Runs the same card read and status query as Identify, but always passes true for
        /// activation and collects a coupon message. A status-0 card is activated without any
        /// operator prompt. It never identifies the card: every path returns false, cardNumber
        /// stays null, and loyaltyDiscounts is not reset.
        /// </summary>
        public bool ActivateCard()
        {
            cardNumber = null;
            owner.Buffer = null;
            Form result;
            Guid track = Guid.Empty;
            string alterTrack = null;
            bool manual = false;
            bool bufferRight = host.User.Rights.Contains(21) && (bool)host.User.Rights[21];

            if (host.Carder != null && host.Carder.Alter)
            {
                result = CardsAlter.Show(owner, host, Base.Touch);

                alterTrack = ((CardsAlter)result).Buffer;
                manual = ((CardsAlter)result).Manual;
            }
            else
            {
                result = Cards.Show(owner);
                track = ((Cards)result).Card;
            }

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Ideintfying internal card as loyalty, track = {0}, alterTrack = {1}, manual = {2}, bufferRight = {3}", track, alterTrack, manual, bufferRight);
            }

            if (result.DialogResult == DialogResult.OK && host.Carder != null)
            {
                Albeno.Pos.CardsServer.Card card = new Albeno.Pos.CardsServer.Card();
                Wait wait = Wait.Show(Strings.List[166]);
                string couponMessage = string.Empty;
                int msgStatus = host.Carder.GetCardStatusActivate(track, alterTrack, manual, bufferRight, card, 4257, 0, 0, true, ref couponMessage);
                // The coupon text is shown only for status 100, the case where no activation step
                // follows.
                if (couponMessage.Length > 0 && msgStatus == 100)
                {
                    MessageAlert.Show(owner, couponMessage, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28));
                }
                if (msgStatus != 100)
                {
                    if (msgStatus == 0)
                    {
                        // Activation runs before wait is closed, so the wait form stays up during
                        // the server call.
                        int statusCode = host.Carder.ActivateCard(1, card.User.Fk_St_201, card.User.Fk_Id, 4257);
                        wait.Close();
                        if (statusCode == 0)
                        {
                            string displayMsg = Strings.List[651] + "\n\n" + Strings.List[654] + ((card.User != null) ? ": " + card.User.Name : string.Empty);

                            MessageAlert.Show(owner, displayMsg, Color.Black, SystemColors.Control, Color.FromArgb(195, 194, 184), Color.FromArgb(107, 28, 28));
                        }
                        else
                        {
                            if (statusCode > 100)
                            {
                                Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[statusCode]);
                            }
                            else
                            {
                                Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[650]);
                            }
                            owner.Buffer = owner;
                            Logger.Log.InfoFormat("Internal card activation canceled. error no {0}", statusCode);
                            return false;
                        }
                    }
                    else
                    {
                        wait.Close();
                        if (msgStatus > 100)
                        {
                            Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[msgStatus]);
                        }
                        else
                        {
                            Message.Show(owner, Strings.List[2], Strings.List[423], Strings.List[179]);
                        }
                        owner.Buffer = owner;
                        Logger.Log.InfoFormat("Internal card activation canceled. error no {0}", msgStatus);
                        return false;
                    }
                }
                // Reached for status 100 and after a successful activation. The card state is
                // cleared, and the method still ends with false.
                wait.Close();

                card = new Albeno.Pos.CardsServer.Card();
                host.Carder.Card = null;
            }
            owner.Buffer = owner;
            Logger.Log.Debug("Internal card identification as loyalty has failed.");
            return false;
        }

        /// <summary>
        /// Identifies a card from a scanned buffer without any dialog, treating the buffer as a
        /// manual alternate track. Returns an empty string on success, or Get's error text, which
        /// the caller must show because nothing is displayed here. host.Carder is used directly, so
        /// it must be non-null.
        /// </summary>
        public string IdentifyReceiptRecover(IScanInputOnPromptSpecial parser)
        {
            cardNumber = null;
            owner.Buffer = null;
            loyaltyDiscounts = new LoyaltyDiscounts();

            Guid track = Guid.Empty;
            string alterTrack = parser.Buffer;
            bool manual = true;
            bool bufferRight = host.User.Rights.Contains(21) && (bool)host.User.Rights[21];

            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Ideintfying internal card as loyalty, track = {0}, alterTrack = {1}, manual = {2}, bufferRight = {3}", track, alterTrack, manual, bufferRight);
            }

            Albeno.Pos.CardsServer.Card card = new Albeno.Pos.CardsServer.Card();

            string error = host.Carder.Get(track, alterTrack, manual, bufferRight, card);

            if (error == null)
            {
                cardNumber = host.Carder.Card.Ptr.ToString(CultureInfo.InvariantCulture);
                loyaltyDiscounts.LoyaltyPtr = cardNumber;
                // The discount list is reset at the start of this method, so it holds only
                // this card's entries.
                foreach (Albeno.Pos.CardsServer.LoyaltyCardDiscount discount in host.Carder.Card.LoyaltyCardDiscounts)
                {
                    loyaltyDiscounts.DiscountList.Add(new LoyaltyDiscount { DiscountType = (Pos.Discounts.DiscountType)discount.DiscountType, PtrDiscount = discount.PtrDiscount });
                }

                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.DebugFormat("Internal card id = {0} has been successfully identified as loyalty.", cardNumber);
                }
                // On this success path owner.Buffer is restored here, and on the error path just
                // below.
                owner.Buffer = owner;

                return string.Empty;
            }

            owner.Buffer = owner;
            return error;
        }

        public string CardNumber 
        {
            get { return cardNumber; }
        }
        /// <summary>
        /// Cancelling and reversing report true, payment and info responses are null, and the
        /// seven-parameter SetTransaction reports false.
        /// </summary>
        public bool CancelPayment(string paymentRequestCode) { return true; }
        public LoyaltySuperCardPayment Payment(decimal amountredemption, string cardno, decimal amountbonusredemption) { return null; }
        /// <summary>
        /// Sends the draft to the replicator manager, then returns false whatever the outcome.
        /// </summary>
        public bool SetTransaction(Draft draft, LoyaltyCardRedeemOfferResponse ILoyaltySuperCardRedeemOffer, decimal total, decimal totalBeforeDiscounts) { replicatorManager.Execute(draft); return false; }
        public bool SetTransaction(Draft draft, string _transactioncode, string cardNumberExternal, int pointsLoyalty, LoyaltyCardRedeemOfferResponse ILoyaltySuperCardRedeemOffer, decimal total, decimal totalBeforeDiscounts) { return false; }
        public bool ReverseTransaction(string transactionCode) {return true;  }
        public void DisplayInfoMessage(IWin32Window owner){}
        public string MessageGUI { get { return string.Empty; } }
        public LoyaltyCardSetTransactionResponse LoyaltySetTransactionResponse { get { return null; } }
        public ILoyaltyCardInfoResponse LoyaltyCardInfoResponse { get { return null; } }

        /// <summary>
        /// Clears the cards tag on the shortcut display when one was supplied, then drops the
        /// current discounts; cardNumber is left as it is.
        /// </summary>
        public void DeactivateLoyaltyCardResponse()
        {
            if (shortsCutsDisplayLoyalty != null)
            {
                shortsCutsDisplayLoyalty.DisplayTag(DisplayTagType.Cards, string.Empty);
            }
            loyaltyDiscounts = new LoyaltyDiscounts();
        }
        /// <summary>
        /// Returns a new NullDataRetrieve on each call.
        /// </summary>
        public ILoyaltyCardDataRetrieve RetrieveData() { return new NullDataRetrieve();}

        /// <summary>
        /// Returns true without using the draft, host or receipt helpers.
        /// </summary>
        public bool VirtualReceipt(Draft draft, Albeno.Pos.Hosts.Host host, IVReceiptConfiguration vReceiptConfiguration, VReceiptHelper vReceiptHelper) {return true;}

        public LoyaltyDiscounts LoyaltyDiscounts
        {
            get { return loyaltyDiscounts; }
        }
    }
}
