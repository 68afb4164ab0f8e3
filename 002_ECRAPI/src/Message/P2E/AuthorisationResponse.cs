/*
 * Decodes the byte body of an authorisation response into typed, mostly nullable properties.
 * FillBody walks the body once, left to right, with a running offset. Each parse method reads its
 * field at that offset through a base-class helper, stores the value in a property and returns how
 * many bytes it consumed; separator calls between fields advance the offset too. Malformed fields
 * surface as ECRMessageArgumentException with a field-specific message. Call order matters: the
 * date must be parsed before the time, because the time is merged into TransactionDateTime.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using ECR_API.Exceptions;
using ECR_API.Message.E2P;

namespace ECR_API.Message.P2E
{
    #region Public class

    /// <summary>
    /// Each parsed value is exposed as a property with a private setter, assigned only by the parse
    /// methods below; DisplayMessage alone has a public setter.
    /// </summary>
    public class AuthorisationResponse : P2EMessage, MessageDisplayable
    {

        /// <summary>
        /// Non-nullable: a value that is not a defined TransactionTypeField aborts parsing instead
        /// of leaving this empty.
        /// </summary>
        public TransactionTypeField TransactionType { get; private set; }
		public TransactionFlagField TransactionFlag { get; private set; }
        public uint TransactionNumber { get; private set; }
        public ushort BatchNumber { get; private set; }
		/// <summary>
		/// Filled in two steps: parseTransactionDate sets the date, then parseTransactionTime
		/// replaces hour, minute and second; if the date yields null, the time is read but
		/// discarded.
		/// </summary>
		public DateTime? TransactionDateTime { get; private set; }
		public bool? PINEntryStatus { get; private set; }
        /// <summary>
        /// Amount1 and Amount2 each hold up to 12 digits, well within ulong range; null when their
        /// field yields no value.
        /// </summary>
        public ulong? Amount1 { get; private set; }
        public ulong? Amount2 { get; private set; }
        /// <summary>
        /// Only non-negative values from 0 to 99 can appear here, since the accepting pattern
        /// demands a leading plus sign.
        /// </summary>
        public short? AmountExponent { get; private set; }
		/// <summary>
		/// Set only from exactly three decimal digits, so it ranges from 0 to 999.
		/// </summary>
		public ushort? AmountCurrency { get; private set; }
		/// <summary>
		/// Taken from the raw byte of the field, not from a parsed number; see parseCardDataSource.
		/// </summary>
		public CardDataSourceField? CardDataSource { get; private set; }
        public string CardNumber { get; private set; }
        /// <summary>
        /// Either four digits or four asterisks, or null when the field is empty.
        /// </summary>
        public string ExpirationDate { get; private set; }
        public string ISOTrack2 { get; private set; }
        public string ISOTrack1 { get; private set; }
        /// <summary>
        /// Left untouched, so still null, when the field is empty.
        /// </summary>
        public AuthorisationSourceCodeField? AuthorisationSourceCode { get; private set; }
        public string AuthorizationCode { get; private set; }
        public string AuthorisationInformation { get; private set; }
        public string TID { get; private set; }
        public string UID { get; private set; }
        public string CompanyName { get; private set; }
        public string TransactionName { get; private set; }
        public string CurrencySymbol { get; private set; }
        public string MerchantName { get; private set; }
        public string MerchantAddress { get; private set; }
        public string DebitCreditCardMessage { get; private set; }
        public string Footer { get; private set; }
        /// <summary>
        /// The only property callers can overwrite after parsing.
        /// </summary>
        public string DisplayMessage { get; set; }
		/// <summary>
		/// When present, it came from exactly four digits, so it never exceeds 9999.
		/// </summary>
		public ushort? HotListNumber { get; private set; }
		public string VisaTicketISOResponse { get; private set; }
        /// <summary>
        /// When present, exactly ten hex characters.
        /// </summary>
        public string TVR { get; private set; }
        public string TSI { get; private set; }
		public string ARPC { get; private set; }
		/// <summary>
		/// When present, it came from exactly two digits (0 to 99).
		/// </summary>
		public ushort? NoOfScripts { get; private set; }
		/// <summary>
		/// When present, it came from a single digit that is a defined AuthStatusField value.
		/// </summary>
		public AuthStatusField? AuthStatus { get; private set; }
		public string AID { get; private set; }
        public string ApplicationLabel { get; private set; }
        public bool? SignatureRequired { get; private set; }
		public string CVMResult { get; private set; }
		public string ATC { get; private set; }
		/// <summary>
		/// VehicleCode comes from exactly four digits, Mileage and StatusCode from exactly six;
		/// each is null when its field is empty.
		/// </summary>
		public ushort? VehicleCode { get; private set; }
		public uint? Mileage { get; private set; }
		public string AdditionalInformation { get; private set; }
		public uint? StatusCode { get; private set; }
		public string Acquirer { get; private set; }
		public string TopUpData { get; private set; }
		public string TransactionIdentifier { get; private set; }
		public string SubscriptionData { get; private set; }
		public string LoyaltyData { get; private set; }
		public string InstallmentData { get; private set; }
		public string ProductCategoriesResponse { get; private set; }
		public string BanknetTraceNumber { get; private set; }
		public string TransactionToken { get; private set; }

        #endregion

        /// <summary>
        /// All parsing lives in FillBody; the constructor only forwards body to the P2EMessage
        /// base.
        /// </summary>
        public AuthorisationResponse(byte[] body) : base(body)
        {
        }

        /// <summary>
        /// Parses every field in wire order. Each call receives the current offset and returns the
        /// bytes it consumed, so one wrong size or a skipped separator call shifts every later
        /// field onto the wrong bytes.
        /// </summary>
        protected override void FillBody(byte[] body)
        {
            // Serves both as the read position for the next field and as the running total of
            // bytes consumed so far.
            int bodyDataSize = 0;
            bodyDataSize += parseTransactionType(body, bodyDataSize);
            bodyDataSize += parseTransactionFlag(body, bodyDataSize);
            bodyDataSize += parseTransactionNumber(body, bodyDataSize);
            bodyDataSize += parseBatchNumber(body, bodyDataSize);
            // Must precede parseTransactionTime, which combines its time into the date stored
            // here.
            bodyDataSize += parseTransactionDate(body, bodyDataSize);
            bodyDataSize += parseTransactionTime(body, bodyDataSize);
            // The first separator comes only after the time: the six leading fields are read back
            // to back with no separators between them.
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            // From here on, mandatory separators sit between fields, each adding its returned size
            // to the offset.
            bodyDataSize += parsePINEntryStatus(body, bodyDataSize);
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseTransactionAmount1(body, bodyDataSize);
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseTransactionAmount2(body, bodyDataSize);
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseAmountExponent(body, bodyDataSize);
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseAmountCurrency(body, bodyDataSize);
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseCardDataSource(body, bodyDataSize);
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseCardNumber(body, bodyDataSize);
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseExpirationDate(body, bodyDataSize);
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseISOTrack2(body, bodyDataSize);
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseISOTrack1(body, bodyDataSize);
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseAuthorisationSourceCode(body, bodyDataSize);
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseAuthorizationCode(body, bodyDataSize);
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseAuthorisationInformation(body, bodyDataSize);
            //HOST DATA
            bodyDataSize += parseFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseTID(body, bodyDataSize);
            // From TID onward the separators are read with parseOptionalFieldSeparator instead of
            // parseFieldSeparator; its returned size is still added to the offset.
            bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseUID(body, bodyDataSize);
            bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseCompanyName(body, bodyDataSize);
            bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseTransactionName(body, bodyDataSize);
            bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseCurrencySymbol(body, bodyDataSize);
            bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseMerchantName(body, bodyDataSize);
            bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseMerchantAddress(body, bodyDataSize);
            bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseDebitCreditCardMessage(body, bodyDataSize);
            bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseFooter(body, bodyDataSize);
            bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseDisplayMessage(body, bodyDataSize);
            bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseHotListNumber(body, bodyDataSize);
            bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
            bodyDataSize += parseVisaTicketISOResponse(body, bodyDataSize);
            //EMV TAGS
            bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
            // The EMV tag fields follow, using hex, integer and text helpers with per-field length
            // checks made in their parse methods.
            bodyDataSize += parseTVR(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseTSI(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseARPC(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseNoOfScripts(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseAuthStatus(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseAID(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseApplicationLabel(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseSignatureRequired(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseCVMResults(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseATC(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseVehicleCode(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseMileage(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseAdditionalInformation(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseStatusCode(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseAcquirer(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseTopUpData(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseTransactionIdentifier(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseSubscriptionData(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseLoyaltyData(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseInstallmentData(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseProductCategoriesResponse(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			bodyDataSize += parseBanknetTraceNumber(body, bodyDataSize);
			bodyDataSize += parseOptionalFieldSeparator(body, bodyDataSize);
			// The final field; the offset is not used after this call.
			bodyDataSize += parseTransactionToken(body, bodyDataSize);
        }

        #region Parsing

        /// <summary>
        /// Reads a ushort with parseInt2 and accepts it only if it is a declared
        /// TransactionTypeField value.
        /// </summary>
        private int parseTransactionType(byte[] body, int index)
        {
            ushort tempResult;
            int resultSize;
            try
            {
                resultSize = parseInt2(body, index, out tempResult);
                // Enum.IsDefined compares against the enum's declared values; an unknown number
                // such as 99 is not silently cast.
                if (Enum.IsDefined(typeof(TransactionTypeField), tempResult))
                {
                    TransactionType = (TransactionTypeField)Enum.ToObject(typeof(TransactionTypeField), tempResult);
                }
                else
                {
                    // Thrown so that the catch below reports an undefined value with the same
                    // message as an unreadable number.
                    throw new FormatException("Nonexisting enum value.");
                }
            }
            catch (FormatException)
            {
                // Only FormatException is translated; any other exception type from parseInt2
                // passes through unchanged.
                throw new ECRMessageArgumentException("Wrong format of Transaction type.");
            }
            return resultSize;
        }

		/// <summary>
		/// Same pattern as parseTransactionType; the FormatException carries no message because the
		/// catch replaces it anyway.
		/// </summary>
		private int parseTransactionFlag(byte[] body, int index)
		{
			ushort tempResult;
			int resultSize;
			try
			{
				resultSize = parseInt2(body, index, out tempResult);
				if (Enum.IsDefined(typeof(TransactionFlagField), tempResult))
				{
					TransactionFlag = (TransactionFlagField)Enum.ToObject(typeof(TransactionFlagField), tempResult);
				}
				else
				{
					throw new FormatException();
				}
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Transaction flag.");
			}
			return resultSize;
		}

        /// <summary>
        /// parseInt6 supplies a uint; the property is assigned only after the try succeeds, so a
        /// failed parse leaves the previous value in place.
        /// </summary>
        private int parseTransactionNumber(byte[] body, int index)
        {
            uint result;
            int resultSize;
            try
            {
                resultSize = parseInt6(body, index, out result);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Transaction number.");
            }
            TransactionNumber = result;
            return resultSize;
        }

        /// <summary>
        /// Reads a ushort with parseInt4; same assign-after-success order as
        /// parseTransactionNumber.
        /// </summary>
        private int parseBatchNumber(byte[] body, int index)
        {
            ushort result;
            int resultSize;
            try
            {
                resultSize = parseInt4(body, index, out result);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Batch number.");
            }
            BatchNumber = result;
            return resultSize;
        }


		/// <summary>
		/// Unlike most parsers here, this catches every exception and filters by type:
		/// FormatException and ArgumentOutOfRangeException both become the date error.
		/// </summary>
		private int parseTransactionDate(byte[] body, int index)
		{
			DateTime? result;
			int resultSize;
			try
			{
				resultSize = parseDate(body, index, out result);
			}
			catch (Exception exception)
			{				
				if ( exception is FormatException || exception is ArgumentOutOfRangeException)
				{
					throw new ECRMessageArgumentException("Wrong format of Transaction date.");
				}
				else
				{
					// A bare throw rethrows any other exception with its original stack trace.
					throw;
				}
			}
			// May be null; parseTransactionTime then has nothing to merge into.
			TransactionDateTime = result;
			return resultSize;
		}

        /// <summary>
        /// The time is parsed into a plain DateTime and used only for its hour, minute and second.
        /// </summary>
        private int parseTransactionTime(byte[] body, int index)
        {
            DateTime time;
            int resultSize;
            try
            {
                resultSize = parseTime(body, index, out time);
            }
            catch (Exception exception)
            {
                // Same two exception types as the date mapped to one message; others rethrown as
                // is.
                if (exception is FormatException || exception is ArgumentOutOfRangeException)
                {
                    throw new ECRMessageArgumentException("Wrong format of Transaction time.");
                }
                else
                {
                    throw;
                }
            }
            // Keeps year, month and day from the date and takes the clock from the time, e.g. a
            // parsed time of 14:05:09 yields that date at 14:05:09; fractional seconds and the
            // time's own date part are dropped.
            if (TransactionDateTime.HasValue) { TransactionDateTime = new DateTime(TransactionDateTime.Value.Year, TransactionDateTime.Value.Month,
                        TransactionDateTime.Value.Day, time.Hour, time.Minute, time.Second); }

            return resultSize;
        }

        /// <summary>
        /// parseBoolean yields a bool?, so an empty field can leave this null; the false argument
        /// is passed unchanged to the helper.
        /// </summary>
        private int parsePINEntryStatus(byte[] body, int index)
        {
            bool? result;
            int resultSize;
            try
            {
                resultSize = parseBoolean(body, index, out result, false);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of PIN Entry Field required.");
            }
            PINEntryStatus = result;
			return resultSize;
        }

        /// <summary>
        /// Variable-length integer capped at 12 characters; the out value is null when the helper
        /// finds no value.
        /// </summary>
        private int parseTransactionAmount1(byte[] body, int index)
        {
            ulong? result;
            int resultSize;
            try
            {
                resultSize = parseVariableInt(body, index, out result, false, 12);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Transaction amount 1.");
            }
			Amount1 = result;
            return resultSize;
        }

        /// <summary>
        /// Same rules as Amount1, with its own error message.
        /// </summary>
        private int parseTransactionAmount2(byte[] body, int index)
        {
            ulong? result;
            int resultSize;
            try
            {
                resultSize = parseVariableInt(body, index, out result, false, 12);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Transaction amount 2.");
            }
            Amount2 = result;
            return resultSize;
        }

        /// <summary>
        /// Validates the exponent text itself and reports its size by branch rather than from the
        /// helper.
        /// </summary>
        private int parseAmountExponent(byte[] body, int index)
        {
			try
			{
                // Anchored at both ends: "+2" and "+12" match, while "2", "-2" and "+123" are
                // rejected.
                Regex validSignedIntRegex = new Regex("\\A\\+\\d{1,2}\\Z");
                string result;
                parseVariableAlphaNumExtended(body, index, out result, false, 3);
                // An empty field leaves AmountExponent null and consumes no bytes.
                if (result == null)
                {
                    AmountExponent = null;
                    return 0;
                }
                else
                {
                    if (!validSignedIntRegex.IsMatch(result))
                    {
                        // Routed through FormatException so the outer catch gives the uniform
                        // exponent error.
                        throw new FormatException("Exponent format wrong");
                    }
                    else
                    {
                        // AllowLeadingSign lets Int16.Parse accept the plus sign, so "+12" becomes
                        // 12.
                        AmountExponent = Int16.Parse(result, NumberStyles.AllowLeadingSign);
                        return 2;
                    }
                }
			}
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Amount exponent.");
            }
        }

		/// <summary>
		/// Accepts the currency only as exactly three digits; an empty field yields null and size
		/// 0.
		/// </summary>
		private int parseAmountCurrency(byte[] body, int index)
		{
			try
			{
                // "203" passes and becomes 203; "20", "2030" or "2O3" fail.
                Regex currencyRegex = new Regex("\\A\\d{3}\\Z");
				string result;
				parseVariableAlphaNum(body, index, out result, false, 3);
				if (result == null)
				{
					AmountCurrency = null;
					return 0;
				}
				else
				{
				    if (!currencyRegex.IsMatch(result))
				    {
				        throw new FormatException("Currency format wrong");
				    }
				    else
				    {
				        // NumberStyles.None suffices because the pattern has already guaranteed
				        // digits only.
				        AmountCurrency = UInt16.Parse(result, NumberStyles.None);
                        return 3;
				    }
				}
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Amount currency.");
			}
		}

		/// <summary>
		/// The field is at most one character; the helper only decides whether it is present.
		/// </summary>
		private int parseCardDataSource(byte[] body, int index)
		{
			try
			{
				string result;
				parseVariableAlphaNum(body, index, out result, false, 1);
				if (result == null)
				{
					CardDataSource = null;
					return 0;
				}
				else
				{
				    // The enum check uses the raw byte body[index] rather than the parsed string,
				    // so each CardDataSourceField value is matched against the byte's numeric
				    // value.
				    if (Enum.IsDefined(typeof(CardDataSourceField), body[index]))
				    {
				        CardDataSource = (CardDataSourceField) Enum.ToObject(typeof (CardDataSourceField), body[index]);
				        return 1;
				    }
				    else
				    {
				        throw new FormatException("Card data source format wrong");
				    }
				}
			}
			catch (FormatException)
			{
				// An unknown byte and a helper FormatException both end here.
				throw new ECRMessageArgumentException("Wrong format of Card data source.");
			}
		}

        /// <summary>
        /// Card number text up to 19 characters through the extended alphanumeric helper; null when
        /// empty.
        /// </summary>
        private int parseCardNumber(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 19);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Card number.");
            }
            CardNumber = result;
            return resultSize;
        }

        /// <summary>
        /// Reads up to four characters, then enforces the exact shape outside the try.
        /// </summary>
        private int parseExpirationDate(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 4);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Expiration date.");
            }
            // Accepts four digits or the masked form "****"; three digits or a mix of digits and
            // asterisks fail.
            Regex validExpirationDateRegex = new Regex("\\A(\\d{4}|\\*{4})\\Z"); 
            // A size of 0 is treated as an absent field: the pattern is skipped and the property
            // set to null.
            if (resultSize != 0)
            {
                if (!validExpirationDateRegex.IsMatch(result))
                {
                    // Thrown directly, not as a FormatException, since this check is outside the
                    // try.
                    throw new ECRMessageArgumentException("Wrong format of Expiration date.");
                }
                ExpirationDate = result;
            }
            else
            {
                ExpirationDate = null;
            }
            return resultSize;
        }

        /// <summary>
        /// Track data up to 37 characters via the extended helper.
        /// </summary>
        private int parseISOTrack2(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 37);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of ISO2 card data.");
            }
            ISOTrack2 = result;
            return resultSize;
        }

        /// <summary>
        /// Up to 80 characters; its error message covers both ISO1 and ISO3 data.
        /// </summary>
        private int parseISOTrack1(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 80);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of ISO1/ISO3 card data.");
            }
			ISOTrack1 = result;
			return resultSize;
        }

        /// <summary>
        /// Two-digit code that must map to a defined AuthorisationSourceCodeField.
        /// </summary>
        private int parseAuthorisationSourceCode(byte[] body, int index)
        {
			try
			{
                ulong? result;
                int resultSize = parseVariableInt(body, index, out result, false, 2);
                // An empty field returns the helper's size without assigning, keeping the
                // property's current value.
                if (!result.HasValue)
                {
                    return resultSize;
                }
                // The value must span exactly two characters: "05" passes as 5, a lone "5" is
                // rejected.
                if (resultSize != 2)
                {
                    throw new FormatException();
                }
                // The ulong is narrowed to ushort for the enum check, then the original value is
                // passed to Enum.ToObject.
                if (Enum.IsDefined(typeof(AuthorisationSourceCodeField), Convert.ToUInt16(result)))
                {
                    AuthorisationSourceCode = (AuthorisationSourceCodeField) Enum.ToObject(typeof (AuthorisationSourceCodeField), result);
                }
                else
                {
                    throw new FormatException();
                }
				return resultSize;
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Authorisation source code.");
			}
        }

        /// <summary>
        /// Uses the non-extended alphanumeric helper, capped at six characters.
        /// </summary>
        private int parseAuthorizationCode(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNum(body, index, out result, false, 6);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Authorization code.");
            }
            AuthorizationCode = result;
            return resultSize;
        }

        /// <summary>
        /// Up to nine characters with the non-extended helper.
        /// </summary>
        private int parseAuthorisationInformation(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNum(body, index, out result, false, 9);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Authorization information.");
            }
            AuthorisationInformation = result;
            return resultSize;
        }

        /// <summary>
        /// TID is capped at 8 characters and UID at 15, both with the non-extended helper.
        /// </summary>
        private int parseTID(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNum(body, index, out result, false, 8);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of TID.");
            }
            TID = result;
            return resultSize;
        }

        private int parseUID(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNum(body, index, out result, false, 15);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of UID.");
            }
            UID = result;
            return resultSize;
        }

        /// <summary>
        /// Company name up to 16 characters via the extended helper.
        /// </summary>
        private int parseCompanyName(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 16);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Company name.");
            }
            CompanyName = result;
            return resultSize;
        }

        /// <summary>
        /// The transaction name allows up to 25 characters, as do the merchant name, card message,
        /// footer, display message and application label.
        /// </summary>
        private int parseTransactionName(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 25);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Transaction name.");
            }
            TransactionName = result;
            return resultSize;
        }

        /// <summary>
        /// Currency symbol text up to three characters, separate from the numeric AmountCurrency.
        /// </summary>
        private int parseCurrencySymbol(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 3);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Currency symbol.");
            }
            CurrencySymbol = result;
            return resultSize;
        }

        private int parseMerchantName(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 25);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Merchant name.");
            }
            MerchantName = result;
            return resultSize;
        }

        /// <summary>
        /// Merchant address allows up to 64 characters, the longest of the host text fields.
        /// </summary>
        private int parseMerchantAddress(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 64);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Merchant address.");
            }
            MerchantAddress = result;
            return resultSize;
        }

        private int parseDebitCreditCardMessage(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 25);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Debit/Credit message.");
            }
            DebitCreditCardMessage = result;
            return resultSize;
        }

        private int parseFooter(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 25);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Footer.");
            }
            Footer = result;
            return resultSize;
        }

        /// <summary>
        /// Stored in the one property with a public setter.
        /// </summary>
        private int parseDisplayMessage(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 25);
            }
            catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Display message.");
            }
            DisplayMessage = result;
            return resultSize;
        }

        /// <summary>
        /// Integer capped at four characters that, when present, must use all four.
        /// </summary>
        private int parseHotListNumber(byte[] body, int index)
        {
            ulong? tmpResult;
            int resultSize;
            try
            {
                resultSize = parseVariableInt(body, index, out tmpResult, false, 4);
                // With a cap of 4, "at least 4" means exactly 4: "0042" passes as 42, "42" is
                // rejected.
                if (tmpResult.HasValue && resultSize < 4)
                {
                    throw new FormatException("Field too small");
                }
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Hot list number.");
            }
            // Four digits top out at 9999, which fits in ushort; an empty field stays null.
            HotListNumber = tmpResult.HasValue? (ushort?)tmpResult.Value : null;
            return resultSize;
        }

        /// <summary>
        /// Two-character code with the non-extended helper.
        /// </summary>
        private int parseVisaTicketISOResponse(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNum(body, index, out result, false, 2);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Visa ticket/ISO response code.");
            }
			VisaTicketISOResponse = result;
			return resultSize;
        }

        /// <summary>
        /// Fixed-length hex tag: when present it must have exactly ten characters.
        /// </summary>
        private int parseTVR(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseHex(body, index, out result, false, 10);
                // A shorter value is rejected only if one was read; an empty field stays null with
                // its size.
                if (result != null && resultSize < 10)
                {
                    throw new FormatException("Field too small");
                }
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of TVR.");
            }
            TVR = result;
            return resultSize;
        }

        /// <summary>
        /// Hex up to four characters; unlike TVR, no minimum length is enforced.
        /// </summary>
        private int parseTSI(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseHex(body, index, out result, false, 4);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of TSI.");
            }
            TSI = result;
            return resultSize;
        }

        /// <summary>
        /// Uses the variable-length hex helper with a 32-character cap.
        /// </summary>
        private int parseARPC(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableHex(body, index, out result, false, 32);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of ARPC.");
            }
            ARPC = result;
            return resultSize;
        }

        /// <summary>
        /// Two-digit count; when present it must use both characters.
        /// </summary>
        private int parseNoOfScripts(byte[] body, int index)
        {
            ulong? tmpResult;
            int resultSize;
            try
            {
                resultSize = parseVariableInt(body, index, out tmpResult, false, 2);
                // "03" passes as 3, while a lone "3" is rejected.
                if (tmpResult.HasValue && resultSize != 2)
                {
                    throw new FormatException("Not enough space in buffer.");
                }
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of No. of scripts.");
            }
            NoOfScripts = tmpResult.HasValue ? (ushort?)tmpResult.Value : null;
            return resultSize;
        }

		/// <summary>
		/// Single-digit status mapped onto AuthStatusField.
		/// </summary>
		private int parseAuthStatus(byte[] body, int index)
		{
			ulong? result;
			int resultSize;
			try
			{
				resultSize = parseVariableInt(body, index, out result, false, 1);
				if (result.HasValue && resultSize != 1)
				{
					throw new FormatException("Not enough space in buffer.");
				}
				// An empty field returns early, leaving AuthStatus unassigned.
				if (result == null)
				{
				    return resultSize;
				}
                else if (Enum.IsDefined(typeof(AuthStatusField), Convert.ToUInt16(result)))
			    {
                    // Narrowed to ushort before conversion, matching the type used for the
                    // IsDefined check above.
                    AuthStatus = ((AuthStatusField)Enum.ToObject(typeof(AuthStatusField), Convert.ToUInt16(result)));
                }
                else
                {
                    throw new FormatException("Wrong format.");
                }
                
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Auth status.");
			}
			return resultSize;
		}

        /// <summary>
        /// Up to 25 characters with the non-extended helper, unlike the application label that
        /// follows.
        /// </summary>
        private int parseAID(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNum(body, index, out result, false, 25);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of AID.");
            }
            AID = result;
            return resultSize;
        }

        private int parseApplicationLabel(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 25);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Application label.");
            }
            ApplicationLabel = result;
            return resultSize;
        }

        /// <summary>
        /// Same boolean helper and false argument as the PIN entry status.
        /// </summary>
        private int parseSignatureRequired(byte[] body, int index)
        {
            bool? result;
            int resultSize;
            try
            {
                resultSize = parseBoolean(body, index, out result, false);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Signature required.");
            }
            SignatureRequired = result;
            return resultSize;
        }

        /// <summary>
        /// Variable-length hex capped at ten characters, with no minimum length, unlike TVR.
        /// </summary>
        private int parseCVMResults(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableHex(body, index, out result, false, 10);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of CVM results.");
            }
            CVMResult = result;
            return resultSize;
        }

        /// <summary>
        /// Hex up to four characters, no minimum length enforced.
        /// </summary>
        private int parseATC(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseHex(body, index, out result, false, 4);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of ATC.");
            }
            ATC = result;
			return resultSize;
        }

		/// <summary>
		/// Exactly four digits when present; 9999 at most, so the ushort cast cannot lose digits.
		/// </summary>
		private int parseVehicleCode(byte[] body, int index)
		{
			ulong? tmpResult;
			int resultSize;
			try
			{
				resultSize = parseVariableInt(body, index, out tmpResult, false, 4);
				if (tmpResult.HasValue && resultSize != 4)
				{
					throw new FormatException("Not enough space in buffer.");
				}
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Vehicle code.");
			}
			VehicleCode = tmpResult.HasValue ? (ushort?)tmpResult.Value : null;
			return resultSize;
		}

		/// <summary>
		/// Exactly six digits when present; 999999 fits in uint.
		/// </summary>
		private int parseMileage(byte[] body, int index)
		{
			ulong? tmpResult;
            int resultSize;
			try
			{
				resultSize = parseVariableInt(body, index, out tmpResult, false, 6);
                if(tmpResult.HasValue && resultSize != 6)
                {
                    throw new FormatException("Not enough space in buffer.");
                }
            }
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Mileage.");
			}
            Mileage = tmpResult.HasValue ? (uint?) tmpResult.Value : null;
            return resultSize;
		}

        /// <summary>
        /// Up to 18 characters with the non-extended helper.
        /// </summary>
        private int parseAdditionalInformation(byte[] body, int index)
        {
            string result;
            int resultSize;
            try
            {
                resultSize = parseVariableAlphaNum(body, index, out result, false, 18);
            }
            catch (FormatException)
            {
                throw new ECRMessageArgumentException("Wrong format of Additional information.");
            }
            AdditionalInformation = result;
            return resultSize;
        }

		/// <summary>
		/// Same six-digit rule and uint range as Mileage.
		/// </summary>
		private int parseStatusCode(byte[] body, int index)
		{
			ulong? tmpResult;
            int resultSize;
			try
			{
				resultSize = parseVariableInt(body, index, out tmpResult, false, 6);
                if(tmpResult.HasValue && resultSize != 6)
                {
                    throw new FormatException("Not enough space in buffer.");
                }
            }
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Status code.");
			}
			StatusCode = tmpResult.HasValue ? (uint?)tmpResult.Value : null;
			return resultSize;
		}

		/// <summary>
		/// Acquirer text up to 16 characters via the extended helper.
		/// </summary>
		private int parseAcquirer(byte[] body, int index)
		{
			string result;
            int resultSize;
			try
			{
				resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 16);
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Acquirer.");
			}
			Acquirer = result;
			return resultSize;
		}

		/// <summary>
		/// Capped at 1048 characters, the largest limit of any field in this message.
		/// </summary>
		private int parseTopUpData(byte[] body, int index)
		{
			string result;
			int resultSize;
			try
			{
				resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 1048);
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of TopUp data.");
			}
			TopUpData = result;
			return resultSize;
		}

		/// <summary>
		/// Up to 48 characters, the same cap as the Banknet trace number.
		/// </summary>
		private int parseTransactionIdentifier(byte[] body, int index)
		{
			string result;
			int resultSize;
			try
			{
				resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 48);
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Transaction Identifier.");
			}
			TransactionIdentifier = result;
			return resultSize;
		}

		/// <summary>
		/// Up to 350 characters of extended text.
		/// </summary>
		private int parseSubscriptionData(byte[] body, int index)
		{
			string result;
			int resultSize;
			try
			{
				resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 350);
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Subscription data.");
			}
			SubscriptionData = result;
			return resultSize;
		}

		/// <summary>
		/// Up to 64 characters, the same cap as the installment data and the transaction token.
		/// </summary>
		private int parseLoyaltyData(byte[] body, int index)
		{
			string result;
			int resultSize;
			try
			{
				resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 64);
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Loyal data.");
			}
			LoyaltyData = result;
			return resultSize;
		}

		private int parseInstallmentData(byte[] body, int index)
		{
			string result;
			int resultSize;
			try
			{
				resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 64);
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Installment data.");
			}
			InstallmentData = result;
			return resultSize;
		}

		/// <summary>
		/// Up to 260 characters of extended text.
		/// </summary>
		private int parseProductCategoriesResponse(byte[] body, int index)
		{
			string result;
			int resultSize;
			try
			{
				resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 260);
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Product categories response.");
			}
			ProductCategoriesResponse = result;
			return resultSize;
		}

		private int parseBanknetTraceNumber(byte[] body, int index)
		{
			string result;
			int resultSize;
			try
			{
				resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 48);
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Banknet trace number.");
			}
			BanknetTraceNumber = result;
			return resultSize;
		}

		/// <summary>
		/// The last field parsed; its size is added by FillBody like every other field's.
		/// </summary>
		private int parseTransactionToken(byte[] body, int index)
		{
			string result;
			int resultSize;
			try
			{
				resultSize = parseVariableAlphaNumExtended(body, index, out result, false, 64);
			}
			catch (FormatException)
			{
				throw new ECRMessageArgumentException("Wrong format of Transaction token.");
			}
			TransactionToken = result;
			return resultSize;
		}
        #endregion
	}

}
