/*
 * Implements the scan-input prompt contract with a fixed positive outcome. Registration is always
 * answered Yes, and the text given to the constructor comes back unchanged as Buffer. Every other
 * member returns an empty string, null or false, so callers get no QR data, alternate buffer,
 * server result or error, and no master reset.
 */
using System;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos.UI
{
    internal class LoyaltyRegisterPromptBasic : IScanInputOnPromptSpecial
    {
        private readonly string buffer;

        internal LoyaltyRegisterPromptBasic(string buffer)
        {
            this.buffer = buffer;
        }

        public PromptSpecialRegistration DoPromptLoyaltyRegister()
        {
            // The buffer is never checked, so even null or empty input is accepted.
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
            get { return string.Empty; }
        }

        public ICardsServerResult CardsServerResult
        {
            get { return null; }
        }

        public Errors Error
        {
            get { return null; }
        }

        public bool OnPromptMasterReset
        {
            get { return false; }
        }
    }
}
