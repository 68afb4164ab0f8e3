/*
 * Carries the values of one terminal request: the request type, the terminal name, and optional
 * amounts, invoice number, language and free-form text options. Four shorter constructors chain to
 * the eleven-argument one, passing null for whatever they omit. That constructor stores every
 * argument and writes them to the debug log, with missing values shown as empty.
 */
namespace PririDex
{
    public class AuthorizationRequest
    {
        /// <summary>
        /// For requests that carry an amount and options but no invoice reference; invoiceNumber,
        /// authorizedAmount and actualAmount are null.
        /// </summary>
        public AuthorizationRequest(AuthorizationRequestType requestType, string terminalName, int? amount, string terminalLanguage, string installments, string customEcrPayload, string restrictions, string gracePeriod)
            : this(requestType,terminalName, amount, null, null, null, terminalLanguage, installments, customEcrPayload, restrictions, gracePeriod)
        {
        }

        /// <summary>
        /// For requests tied to an earlier invoice with authorized and actual amounts; amount,
        /// installments, restrictions and gracePeriod are null.
        /// </summary>
        public AuthorizationRequest(AuthorizationRequestType requestType, string terminalName, int? invoiceNumber, int? authorizedAmount, int? actualAmount, string terminalLanguage, string customEcrPayload)
            :this(requestType, terminalName, null, invoiceNumber, authorizedAmount, actualAmount, terminalLanguage, null, customEcrPayload, null, null)
        {
        }

        /// <summary>
        /// Takes only an invoice number; every other optional value is null.
        /// </summary>
        public AuthorizationRequest(AuthorizationRequestType requestType, string terminalName, int? invoiceNumber)
            : this(requestType, terminalName, null, invoiceNumber, null, null, null, null, null, null, null)
        {
        }

        /// <summary>
        /// Takes the type and terminal name only, with all nine optional values null.
        /// </summary>
        public AuthorizationRequest(AuthorizationRequestType requestType, string terminalName):
            this(requestType, terminalName, null, null, null, null, null, null, null, null, null)
        {
        }


        /// <summary>
        /// No argument is checked. Nulls are stored as given, and any of the strings may be null or
        /// empty.
        /// </summary>
        public AuthorizationRequest(AuthorizationRequestType requestType, string terminalName, int? amount, int? invoiceNumber, int? authorizedAmount, int? actualAmount, string terminalLanguage, string installments, string customEcrPayload, string restrictions, string gracePeriod)
        {
            AuthorizationRequestType = requestType;

            this.terminalName = terminalName;
            this.amount = amount;
            this.invoiceNumber = invoiceNumber;
            this.authorizedAmount = authorizedAmount;
            this.actualAmount = actualAmount;
            this.terminalLanguage = terminalLanguage;
            this.installments = installments;
            this.customEcrPayload = customEcrPayload;
            this.restrictions = restrictions;
            this.gracePeriod = gracePeriod;

            // Nullable ints without a value and null or empty strings all print as empty, so the
            // log does not tell them apart.
            EpLogger.Log.Debug(string.Format("Creating new AuthorizationRequest instance." +
                                            "requestType = {0}, terminalName = {1}, amount = {2}, invoiceNumber= {3}, authorizedAmount= {4}, actualAmount = {5}," +
                                            "terminalLanguage = {6}, installments = {7}," +
                                            "customEcrPayload = {8}," +
                                            "restrictions = {9}," +
                                            "gracePeriod = {10}",
                                            requestType,
                                            terminalName,
                                            amount.HasValue ? amount.Value.ToString() : string.Empty,
                                            invoiceNumber.HasValue? invoiceNumber.Value.ToString():string.Empty,
                                            authorizedAmount.HasValue? authorizedAmount.Value.ToString():string.Empty,
                                            actualAmount.HasValue ? actualAmount.Value.ToString() : string.Empty,
                                            string.IsNullOrEmpty(terminalLanguage) ? string.Empty : terminalLanguage,
                                            string.IsNullOrEmpty(installments) ? string.Empty : installments,
                                            string.IsNullOrEmpty(customEcrPayload) ? string.Empty : customEcrPayload,
                                            string.IsNullOrEmpty(restrictions) ? string.Empty : restrictions,
                                            string.IsNullOrEmpty(gracePeriod) ? string.Empty : gracePeriod));
        }

        /// <summary>
        /// Public setters let the factory or a caller change any value after construction; nothing
        /// re-validates or re-logs the new value.
        /// </summary>
        public string terminalName { get; set; }
        public int? amount { get; set; }
        public int? invoiceNumber { get; set; }
        public int? authorizedAmount { get; set; }
        public int? actualAmount { get; set; }

        public string terminalLanguage { get; set; }
        public string installments { get; set; }
        public string customEcrPayload { get; set; }
        public string restrictions { get; set; }
        public string gracePeriod { get; set; }
        
        /// <summary>
        /// Along with terminalName, this is the one value every constructor requires.
        /// </summary>
        public AuthorizationRequestType AuthorizationRequestType { get; set; }
    }
}
