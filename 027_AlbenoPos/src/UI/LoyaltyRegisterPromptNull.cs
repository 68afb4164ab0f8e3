/*
 * Implements the scan-input prompt contract as a handler that always declines registration. Buffer
 * and BufferAlter are empty strings, and the QR, server-result and error members are null. Its
 * only state is the reset flag, which is reported back through OnPromptMasterReset.
 */
using System;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI
{
    internal class LoyaltyRegisterPromptNull : IScanInputOnPromptSpecial
    {
        private bool reset;

        internal LoyaltyRegisterPromptNull(bool reset)
        {
            this.reset = reset;
        }

        /// <summary>
        /// The parameterless form reports no master reset. RegisterPromptOnLoyalty passes true only
        /// when the scanned input is null or empty.
        /// </summary>
        internal LoyaltyRegisterPromptNull() : this(false)
        {
        }
 
        public PromptSpecialRegistration DoPromptLoyaltyRegister()
        {
            return PromptSpecialRegistration.No;
        }

        public string Buffer
        {
            get { return string.Empty; }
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
            get { return reset; }
        }
    }
}
