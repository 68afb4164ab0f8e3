/*
 * Picks the message templates for an advance-versus-document check: the Tax validation type
 * selects the PDV texts, and any other type selects the total texts, both for the user-facing
 * error and for the log line.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class AdvanceVsDocumentMessages
    {
        private readonly AdvanceVsDocumentValidationType validationType;

        internal AdvanceVsDocumentMessages(AdvanceVsDocumentValidationType validationType)
        {
            this.validationType = validationType;
        }

        /// <summary>
        /// Returns the template unformatted; callers fill its {0} and {1} placeholders.
        /// </summary>
        internal string ErrorMessage()
        {
            if (validationType == AdvanceVsDocumentValidationType.Tax)
            {
                return AdvanceVsDocumentParameters.MsgErrorTotalPdv;
            }
            else
            {
                return AdvanceVsDocumentParameters.MsgErrorTotal;
            }
        }

        internal string LogMessage()
        {
            if (validationType == AdvanceVsDocumentValidationType.Tax)
            {
                return AdvanceVsDocumentParameters.MsgLogTotalPdv;
            }
            else
            {
                return AdvanceVsDocumentParameters.MsgLogTotal;
            }
        }
    }
}
