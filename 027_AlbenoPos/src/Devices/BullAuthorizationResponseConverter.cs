/*
 * Turns an Ingenico Bull terminal authorization response into the application's
 * AuthorizationReponse. Convert returns the placeholder from Empty when the response is missing or
 * has no card number. Otherwise it can log every raw field at Info level, then copies the fields
 * across. Along the way it replaces null strings with empty ones, reformats the date, time and
 * expiry, scales amounts by 100 and maps the status to a two-character flag. Empty builds the same
 * shape of object with fixed default values.
 */
using System;

namespace Albeno.Pos.Devices
{
    class BullAuthorizationResponseConverter
    {
        public static AuthorizationReponse Convert(IngenicoBull.IAuthorizationResponse response)
        {
            AuthorizationReponse ret = new AuthorizationReponse();
            Logger.Log.Debug("BullAuthorizationResponseConverter.Convert ==> IAuthorizationResponse to AuthorizationReponse");
            // A null response and a response without a card number are both treated as having no
            // usable authorization, and both yield the Empty placeholder, whose TransactionFlag is
            // "04".
            if (response == null) 
            {
                Logger.Log.Debug("BullAuthorizationResponseConverter.Convert ==> IAuthorizationResponse to AuthorizationReponse");
                return Empty();
            }

            if (String.IsNullOrEmpty(response.CardNumber))
            {
                Logger.Log.Debug("BullAuthorizationResponseConverter.Convert ==> response.CardNumber is null or empty");
                return Empty();
            }

            // The guard skips all five InfoFormat calls, and the many property reads they need,
            // when Info logging is off.
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("1.BullAuthorizationResponseConverter.Convert ==> ApplicationLabel:{0},AuthorizationCode:{1}, BatchNumber:{2}, CardDataSource:{3}, CardNumber:{4}",
                    response.ApplicationLabel,
                    response.AuthorizationCode,
                    response.BatchNumber,
                    response.CardDataSource,
                    response.CardNumber);

                Logger.Log.InfoFormat("2.BullAuthorizationResponseConverter.Convert ==> CardReaderInfo:{0}, CardType:{1}, CurrencySymbol:{2}, DisplayMessage:{3}, DisplayMessageHost:{4}",
                    response.CardReaderInfo,
                    response.CardType,
                    response.CurrencySymbol,
                    response.DisplayMessage,
                    response.DisplayMessageHost);

                Logger.Log.InfoFormat("3.BullAuthorizationResponseConverter.Convert ==> ExpirationDate:{0}, MerchantAddress:{1}, MerchantName:{2}, PinEntryStatus:{3}, ResponseStatusType:{4}, SignatureRequired:{5}",
                    response.ExpirationDate,
                    response.MerchantAddress,
                    response.MerchantName,
                    response.PinEntryStatus,
                    response.ResponseStatusType,
                    response.SignatureRequired);

                Logger.Log.InfoFormat("4.BullAuthorizationResponseConverter.Convert ==> TransactionDateTime:{0}, TransactionIdentifier:{1}, TransactionName:{2}, TransactionNumber:{3}, UID:{4}",
                    response.TransactionDateTime,
                    response.TransactionIdentifier,
                    response.TransactionName,
                    response.TransactionNumber,
                    response.UID);

                Logger.Log.InfoFormat("5.BullAuthorizationResponseConverter.Convert ==> Acquirer:{0}, AID:{1}, Amount1:{2}, Amount2:{3}, TID:{4}",
                    response.Acquirer,
                    response.AID,
                    response.Amount1,
                    response.Amount2,
                    response.TID);
            }

            ret.AuthorizationCode = response.AuthorizationCode ?? string.Empty;
            ret.TransactionNumber = response.TransactionNumber ?? string.Empty;
            ret.CardType = response.CardType ?? string.Empty;
            ret.CardNumber = response.CardNumber ?? string.Empty;
            ret.TransactionIdentifier = response.TransactionIdentifier ?? string.Empty;
            ret.TID = response.TID ?? string.Empty;
            ret.MerchantName = response.MerchantName ?? string.Empty;
            ret.MerchantAddress = response.MerchantAddress ?? string.Empty;
            ret.TransactionName = response.TransactionName ?? string.Empty;
            ret.BatchNumber = response.BatchNumber ?? string.Empty;
            // Date and time are written as zero-padded day.month.year and hour:minute:second. For
            // example, day 5 and month 3 give "05.03." followed by the four-digit year, and a time
            // of 9:07:02 gives "09:07:02".
            ret.TransactionDate = String.Format("{0}.{1}.{2}", response.TransactionDateTime.Day.ToString("00"), response.TransactionDateTime.Month.ToString("00"), response.TransactionDateTime.Year.ToString("0000"));
            ret.TransactionTime = String.Format("{0}:{1}:{2}", response.TransactionDateTime.Hour.ToString("00"), response.TransactionDateTime.Minute.ToString("00"), response.TransactionDateTime.Second.ToString("00"));
            // ExpirationDate is read as at least four characters: the first two and the next two
            // are each trimmed and joined with a slash, so "1225" becomes "12/25".
            ret.ExpirationDate = String.Format("{0}/{1}", response.ExpirationDate.Substring(0, 2).Trim(), response.ExpirationDate.Substring(2, 2).Trim());
            // UID, ApplicationLabel and AID are trimmed of padding; UID becomes MidNumber and
            // ApplicationLabel becomes CompanyName.
            ret.MidNumber = response.UID.Trim();
            ret.CompanyName = response.ApplicationLabel.Trim();
            // Only a value equal to true gives "1"; anything else gives "0".
            ret.SignatureLine = response.SignatureRequired == true ? "1" : "0";
            ret.CurrencySymbol = response.CurrencySymbol ?? string.Empty;
            ret.Aid = response.AID.Trim();
            ret.DisplayMessage = response.DisplayMessage == null ? string.Empty : response.DisplayMessage.Trim();
            // Amounts are divided by 100, which matches the AmountExponent of 2 set when the Bull
            // terminal is created. A missing value counts as 0, and 12345 becomes 123.45.
            ret.Amount1 = (Decimal)response.Amount1.GetValueOrDefault(0) / 100;
            ret.Amount2 = (Decimal)response.Amount2.GetValueOrDefault(0) / 100;
            ret.Acquirer = response.Acquirer ?? string.Empty;
            ret.ECRProtocolType = ECRProtocolType.Bull;
            // Only a Success status gives "00"; every other status gives "04", the same flag Empty
            // uses.
            ret.TransactionFlag = response.ResponseStatusType == IngenicoBull.CommandResponseStatusType.Success ? "00" : "04";
            ret.CardReaderInfo = response.CardReaderInfo;
            ret.PinEntryStatus = response.PinEntryStatus;
            ret.RemainingValue = response.ResponseSubscriptionData.RemainingValue;
            ret.Bank = string.Empty;
            return ret;
        }

        /// <summary>
        /// Placeholder result for a missing or cardless response. Strings are empty, amounts and
        /// RemainingValue are zero, PinEntryStatus is false and SignatureLine is "0". Date, time
        /// and expiry keep the layouts Convert writes, with the date and time matching what a
        /// default DateTime formats to.
        /// </summary>
        private static AuthorizationReponse Empty()
        {
            return new AuthorizationReponse
            {
                AuthorizationCode = string.Empty,
                TransactionNumber = string.Empty,
                CardType = string.Empty,
                CardNumber = string.Empty,
                TransactionIdentifier = string.Empty,
                TID = string.Empty,
                MerchantName = string.Empty,
                MerchantAddress = string.Empty,
                TransactionName = string.Empty,
                BatchNumber = string.Empty,
                TransactionDate = "01.01.0001",
                TransactionTime = "00:00:00",
                ExpirationDate = "00/00",
                MidNumber = string.Empty,
                CompanyName = string.Empty,
                SignatureLine = "0",
                CurrencySymbol = string.Empty,
                Aid = string.Empty,
                DisplayMessage = string.Empty,
                Amount1 = 0,
                Amount2 = 0,
                Acquirer = string.Empty,
                ECRProtocolType = ECRProtocolType.Bull,
                TransactionFlag = "04",
                CardReaderInfo = string.Empty,
                PinEntryStatus = false,
                RemainingValue = 0,
                Bank = string.Empty
            };
        }
    }
}
