/*
 * Checks a senior card number through an ISeniorCard and turns the outcome into a registration
 * answer, showing dialogs owned by the given window. A null status from GetStatus gives Yes. With
 * an error status, the OnLineAllowOffLine model lets the operator choose to continue without the
 * check; any other model, or a refusal, gives No with a fixed Error. Buffer and BufferAlter both
 * return the scanned number.
 */
using System;
using System.Windows.Forms;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.UI.Forms;
using Albeno.Pos.ApiComponent;

namespace Albeno.Pos.UI
{
    internal class SeniorCardPromptSpecial : IScanInputOnPromptSpecial
    {
        private readonly string buffer;
        /// <summary>
        /// The constructor always overwrites the SeniorCardNull initializer with its argument, so a
        /// null argument is stored as null.
        /// </summary>
        private readonly ISeniorCard seniorCard = new SeniorCardNull();
        private readonly IWin32Window owner; 
        private Errors error;

        internal SeniorCardPromptSpecial(string buffer, ISeniorCard seniorCard, IWin32Window owner)
        {
            this.buffer = buffer;
            this.seniorCard = seniorCard;
            this.owner = owner;
        }

        public PromptSpecialRegistration DoPromptLoyaltyRegister()
        {
            // This local variable hides the error field. The field is set only on the refusal path
            // below, so Error stays null after a Yes.
            Errors error = seniorCard.GetStatus(buffer);

            if (error != null)
            {
                bool showMessage = true;

                bool answer;

                if (seniorCard.Model == SeniorCardModel.OnLineAllowOffLine)
                {
                    // If the operator agrees, answer is true and no message or error follows. If
                    // they refuse, showMessage also becomes false, so the alert is skipped and
                    // only the error is set.
                    answer = Permit.Show(owner, error.Message, "Da li želite da nastavite\nbez provere?");
                    showMessage = answer;
                }
                else
                {
                    // Other models refuse outright. showMessage stays true, so the status message
                    // is shown before No is returned.
                    answer = false;
                }

                if (!answer)
                {
                    if (showMessage)
                    {
                        MessageAlert.Show(owner, error.Message);
                    }

                    this.error = new Errors("Servis za penzionerske kartice nedostupan");
                    return PromptSpecialRegistration.No;
                }
            }

            return PromptSpecialRegistration.Yes;
        }

        public string Buffer
        {
            get { return buffer; }
        }

        public IxdaTia.TelmeTec.QRData QR_DATA
        {
            get
            {
                return null;
            }
        }

        public string BufferAlter
        {
            get { return buffer; }
        }

        public ICardsServerResult CardsServerResult
        {
            get { return null; }
        }

        public Errors Error
        {
            get { return error; }
        }

        public bool OnPromptMasterReset
        {
            get { return true; }
        }
    }
}
