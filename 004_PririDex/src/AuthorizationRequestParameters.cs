/*
 * Holds the key names under which callers pass request values to a command's AddParameter, and
 * under which Execute reads them back.
 */
namespace PririDex
{
    public class AuthorizationRequestParameters
    {
        public const string ParameterTerminalName     = "terminalName";
        public const string ParameterAmount           = "amount";
        public const string ParameterInvoiceNumber    = "invoiceNumber";
        public const string ParameterAuthorizedAmount = "authorizedAmount";
        public const string ParameterActualAmount     = "actualAmount";

        public const string ParameterTerminalLanguage = "terminalLanguage";
        public const string ParameterInstallments     = "installments";
        public const string ParameterCustomEcrPayload = "customEcrPayload";
        public const string ParameterRestrictions     = "restrictions";
        public const string ParameterGracePeriod      = "gracePeriod";

        /// <summary>
        /// Keys compare case-sensitively in the commands' Hashtable, so this one must be passed
        /// exactly as spelled, with its capital A.
        /// </summary>
        public const string ParameterAuthorizationType = "AuthorizationType";
    }
}
