/*
 * Maps an IAuthorisationResponse from the Albeno.HypercomAsseco library into the POS
 * AuthorizationReponse. Most fields are copied as they are, the card number is masked, four
 * transaction flag values are replaced with "04", and the two amounts are divided by 100. A null
 * response gets a fixed placeholder reponse instead. Each worker in AssecoEcrApiPosTerminal passes
 * its manager result through Convert.
 */
using System;
using Albeno.HypercomAsseco;

namespace Albeno.Pos.Devices {

    internal class AssecoAuthorizationResponseConverter {
        public static AuthorizationReponse Convert(IAuthorisationResponse response) {
            // A null response does not raise an error. Callers get a response whose
            // TransactionFlag is "04" and whose text fields are empty, so later flag checks and
            // slip printing still have values to read.
            if(response == null) {
                return DefaultAuthorizationReponse();
            }

            AuthorizationReponse authorizationReponse = new AuthorizationReponse();
            authorizationReponse.AuthorizationCode = response.AuthorizationCode;
            authorizationReponse.TransactionNumber = response.TransactionNumber;
            authorizationReponse.CardType = response.CardType.Trim();
            authorizationReponse.CardNumber = CardNumberMask(response.CardNumber);
            authorizationReponse.TID = response.TidNumber;
            authorizationReponse.TransactionDate = response.TransactionDate;
            authorizationReponse.TransactionTime = response.TransactionTime;
            authorizationReponse.MidNumber = response.MidNumber;
            authorizationReponse.CompanyName = response.CompanyName;
            authorizationReponse.BatchNumber = response.BatchNumber;
            authorizationReponse.EmvData = response.EmvData;
            authorizationReponse.RetrievalReferenceNumber = response.RetrievalReferenceNumber;
            authorizationReponse.TransactionFlag = response.TransactionFlag;
            // The flags "00", "05", "07" and "09" are logged as a warning and overwritten with
            // "04", the same flag the null-response placeholder carries. Any other flag is kept as
            // received.
            if(response.TransactionFlag == "00"
                || response.TransactionFlag == "05"
                || response.TransactionFlag == "07"
                || response.TransactionFlag == "09") {
                SCO.OnLogger.OnWarnLog(string.Format("Response transaction flag not valid: {0}", response.TransactionFlag));
                authorizationReponse.TransactionFlag = "04";

            }
            authorizationReponse.FullResponseCode = response.FullResponseCode;
            authorizationReponse.SignatureLine = response.SignatureLine;

            authorizationReponse.TotalV3Converter(response);

            authorizationReponse.ECRProtocolType = ECRProtocolType.Asseco;
            authorizationReponse.CardReaderInfo = String.Empty;
            authorizationReponse.PinEntryStatus = false;
            authorizationReponse.Bank = String.Empty;

            // A null or empty InstallmentsNumber counts as zero installments. Any other text is
            // converted by SCO.Converter.Convert2Int.
            int installmentsCount = (string.IsNullOrEmpty(response.InstallmentsNumber) == true) ? 0 : SCO.Converter.Convert2Int(response.InstallmentsNumber);
            authorizationReponse.Installments = installmentsCount;
            // Both amounts are divided by 100 as decimals. For example, a TransactionAmount1 of
            // 12345 becomes 123.45 and a CashAmount of 0 becomes 0.
            authorizationReponse.Amount1 = (decimal)(response.TransactionAmount1) / 100;
            authorizationReponse.Amount2 = (decimal)(response.CashAmount) / 100;

            return authorizationReponse;
        }

        /// <summary>
        /// Keeps the last four characters and replaces the rest with '*' at the same length, so
        /// "123456789" becomes "*****6789". A number of four characters or fewer gets the fixed
        /// sixteen-asterisk mask, and so does a null number, because its NullReferenceException is
        /// caught.
        /// </summary>
        private static string CardNumberMask(string cardnumber) {
            string mask = "****************";

            try {
                if(cardnumber.Length > 4) {
                    mask = cardnumber.Substring(cardnumber.Length - 4).PadLeft(cardnumber.Length, '*');
                }
            } catch {
                mask = "****************";
            }

            return mask;
        }

        /// <summary>
        /// Placeholder used for a null response. Every text field is empty except the fixed date,
        /// time and TransactionFlag values, and installments and amounts are left at their
        /// defaults.
        /// </summary>
        private static AuthorizationReponse DefaultAuthorizationReponse() {
            return new AuthorizationReponse {
                AuthorizationCode = string.Empty,
                TransactionNumber = string.Empty,
                CardType = string.Empty,
                CardNumber = string.Empty,
                TID = string.Empty,
                TransactionDate = "01.01.01",
                TransactionTime = "00:00:00",
                MidNumber = string.Empty,
                CompanyName = string.Empty,
                BatchNumber = string.Empty,
                EmvData = string.Empty,
                RetrievalReferenceNumber = string.Empty,
                TransactionFlag = "04", //rejected
                FullResponseCode = String.Empty,
                SignatureLine = String.Empty,
                ECRProtocolType = ECRProtocolType.Asseco,
                CardReaderInfo = String.Empty,
                PinEntryStatus = false,
                Bank = String.Empty
            };
        }
    }
}
