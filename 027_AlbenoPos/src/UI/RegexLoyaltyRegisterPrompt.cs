/*
 * Accepts a scanned input as a loyalty registration when it matches any pattern in a supplied
 * list, and copies the input to Buffer on the first match. With a null or empty list, or with no
 * match, the answer is Skip and Buffer stays null. OnPromptMasterReset is always true. BufferAlter
 * is always empty and the QR, server-result and error members are always null, whatever the
 * outcome.
 */
using System;
using System.Collections.Generic;
using Albeno.Pos.Hosts;
using System.Text.RegularExpressions;

namespace Albeno.Pos.UI
{
    internal class RegexLoyaltyRegisterPrompt : IScanInputOnPromptSpecial
    {
        private readonly List<string> regexLoyaltyRegisterPrompt;
        private string buffer;
        private string input;

        internal RegexLoyaltyRegisterPrompt(List<string> regexLoyaltyRegisterPrompt, string input)
        {
            this.regexLoyaltyRegisterPrompt = regexLoyaltyRegisterPrompt;
            this.input = input;
        }

        public PromptSpecialRegistration DoPromptLoyaltyRegister()
        {
            // The default is Skip rather than No, so an input that matches nothing is reported as
            // skipped, not declined.
            PromptSpecialRegistration retVal = PromptSpecialRegistration.Skip;

            if (regexLoyaltyRegisterPrompt != null && regexLoyaltyRegisterPrompt.Count > 0)
            {
                foreach (string rgx in regexLoyaltyRegisterPrompt)
                {
                    // Patterns are tried in list order and the loop stops at the first hit. For
                    // example, with the patterns "^9" and "^\d+$", the input "9123" is accepted by
                    // the first. Each pattern goes straight to Regex.IsMatch, so an invalid
                    // pattern or a null input throws here.
                    if (Regex.IsMatch(input, rgx))
                    {
                        retVal = PromptSpecialRegistration.Yes;
                        buffer = input;
                        break;
                    }
                }
            }

            return retVal;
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
            get { return true; }
        }
    }
}
