/*
 * Maps an Asseco authorisation response onto the POS AuthorizationReponse. Convert copies the
 * terminal's fields one by one and masks the card number. It fills the fields this response does
 * not carry with fixed values, and tags the result with ECRProtocolType.Asseco. A null response
 * yields a default object with empty strings and fixed date and time rather than null, so callers
 * always get an object back.
 */
using System;

namespace Albeno.Pos.Devices
{
    internal class AssecoAuthorizationResponseConverter
    {
        public static AuthorizationReponse Convert(Albeno.HypercomAsseco.IAuthorisationResponse response)
        {
            if (response == null)
            {
                return DefaultAuthorizationReponse();
            }
            AuthorizationReponse authorizationResponse=new AuthorizationReponse();
            authorizationResponse.AuthorizationCode = response.AuthorizationCode;
            authorizationResponse.TransactionNumber = response.TransactionNumber;
            // CardType is trimmed of surrounding whitespace; the other text fields are copied
            // unchanged.
            authorizationResponse.CardType = response.CardType.Trim();
            authorizationResponse.CardNumber = CardNumberMask(response.CardNumber);
            authorizationResponse.TID = response.TidNumber;
            authorizationResponse.TransactionDate = response.TransactionDate;
            authorizationResponse.TransactionTime = response.TransactionTime;
            authorizationResponse.MidNumber = response.MidNumber;
            authorizationResponse.CompanyName = response.CompanyName;
            authorizationResponse.BatchNumber = response.BatchNumber;
            authorizationResponse.EmvData = response.EmvData;
            authorizationResponse.RetrievalReferenceNumber = response.RetrievalReferenceNumber;
            authorizationResponse.TransactionFlag = response.TransactionFlag;
            authorizationResponse.FullResponseCode = response.FullResponseCode;
            authorizationResponse.SignatureLine = response.SignatureLine;
            authorizationResponse.TotalV3Converter(response);
            authorizationResponse.ECRProtocolType = ECRProtocolType.Asseco;
            // Card reader info, PIN entry status and bank are not read from the response and are
            // always set to empty or false.
            authorizationResponse.CardReaderInfo = String.Empty;
            authorizationResponse.PinEntryStatus = false;
            authorizationResponse.Bank = string.Empty;
            return authorizationResponse;
        }

        /// <summary>
        /// Keeps the last four characters and replaces the rest with '*' at the same length:
        /// "1234567890123456" becomes "************3456". A number of four characters or fewer
        /// becomes sixteen asterisks. So does a null number, whose Length access throws and is
        /// caught.
        /// </summary>
        private static string CardNumberMask(string cardnumber)
        {
            string cardnumbermask = "****************";
            try
            {
                if (cardnumber.Length > 4)
                {
                    cardnumbermask = cardnumber.Substring(cardnumber.Length - 4).PadLeft(cardnumber.Length, '*');
                }
            }
            catch
            {
                cardnumbermask = "****************";
            }
            return cardnumbermask;
        }

        private static AuthorizationReponse DefaultAuthorizationReponse()
        {
            AuthorizationReponse authorizationResponse = new AuthorizationReponse();
            authorizationResponse.AuthorizationCode = string.Empty;    // Authorization Identification Response
            authorizationResponse.TransactionNumber = string.Empty;                               // Receipt Number
            authorizationResponse.CardType = string.Empty;                           // Card Name
            authorizationResponse.CardNumber = string.Empty;                  // Account Number
            authorizationResponse.TID = string.Empty;                              // Terminal Identification Number
            // Fixed date and time strings keep these fields from being empty when no response was
            // received.
            authorizationResponse.TransactionDate = "01.01.01";                           // Transaction Date
            authorizationResponse.TransactionTime = "00:00:00";                           // Transaction Time
            authorizationResponse.MidNumber = string.Empty;                        // Merchant Identification Number
            authorizationResponse.CompanyName = string.Empty;                      // Brand Name
            authorizationResponse.BatchNumber = string.Empty;                      // Batch Number
            authorizationResponse.EmvData = string.Empty;
            authorizationResponse.RetrievalReferenceNumber = string.Empty;
            authorizationResponse.TransactionFlag = string.Empty;
            authorizationResponse.FullResponseCode = string.Empty;                    // Full Response Code
            authorizationResponse.SignatureLine = string.Empty;
            authorizationResponse.ECRProtocolType = ECRProtocolType.Asseco;
            authorizationResponse.CardReaderInfo = String.Empty;
            authorizationResponse.PinEntryStatus = false;
            authorizationResponse.Bank = string.Empty;
            return authorizationResponse;

        }
    }
}
