/*
 * Handles a QR-style scan. DoPromptLoyaltyRegister strips trailing line breaks and passes the text
 * to TelmeTec.ProcessQRData. When the result reports isOK, its BrojKartice becomes Buffer and the
 * answer is Yes. Otherwise the library's message goes only to the log, a fixed Error is set and
 * the answer is No. QR_DATA exposes the parsed data in both cases, but only after
 * DoPromptLoyaltyRegister has run.
 */
using System;
using Albeno.Pos.Hosts;
using IxdaTia;
using Albeno.Pos.SCO;

namespace Albeno.Pos.UI
{
    internal class RegexSuperCardOnPromptSpecial : IScanInputOnPromptSpecial
    {
        private string buffer;
        private string input;
        private Errors error;
        private TelmeTec.QRData qrData;

        internal RegexSuperCardOnPromptSpecial(string input)
        {
            this.input = input;
            this.qrData = null;
            this.error = null;
        }

        public PromptSpecialRegistration DoPromptLoyaltyRegister()
        {
            PromptSpecialRegistration retVal = PromptSpecialRegistration.No;
            // The first trim removes any trailing mix of the platform's newline characters, and
            // the next line strips CR and LF explicitly. For example, "a;b\r\n" becomes "a;b" on
            // any platform.
            string inputS = input.TrimEnd(System.Environment.NewLine.ToCharArray());
            inputS = inputS.TrimEnd('\r', '\n');
            qrData = TelmeTec.ProcessQRData(inputS, true);

            if (qrData.isOK)
            {
                buffer = qrData.BrojKartice;
                retVal = PromptSpecialRegistration.Yes;
                // Both outcomes are written with OnErrorLog, including this success message.
                OnLogger.OnErrorLog("RegexSuperCardOnPromptSpecial method DoPromptLoyaltyRegister validated QR code. Card number = " + buffer);
            }
            else
            {
                OnLogger.OnErrorLog("RegexSuperCardOnPromptSpecial method DoPromptLoyaltyRegister resulted with error. " + qrData.errorMessage);
                error = new Errors("QR kod nije u korektnom formatu.");
            }

            return retVal;
        }

        public string Buffer
        {
            get { return buffer; }
        }

        public TelmeTec.QRData QR_DATA
        {
            get
            {
                return qrData;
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
            get { return error; }
        }

        public bool OnPromptMasterReset
        {
            get { return true; }
        }
    }
}
