/*
 * Builds an AuthorizationResponse from a terminal AuthorisationResponse, copying each field in its
 * own try block. An exception while reading one source property only swaps that field for a
 * fallback value and logs it at debug level. The status is taken from the caller and not from the
 * reply. The subscription string is parsed last and outside any try block.
 */
using System;
using ECR_API.Message;
using ECR_API.Message.P2E;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// AuthorizationResponseConverter provides a class to convert the BullResponse into 
    /// the AuthorizationResponse.
    /// </summary>
    internal class AuthorizationResponseConverter
    {
        /// <summary>
        /// The status comes from AuthorizationCommand, which has already sorted the terminal's
        /// transaction flag into Success or Rejected.
        /// </summary>
        public static AuthorizationResponse Convert(AuthorisationResponse response,CommandResponseStatusType statusType)
        {
            var authorizationResponse = new AuthorizationResponse();

            try
            {
                authorizationResponse.AuthorizationCode = response.AuthorizationCode ?? string.Empty;
            } 
            catch (Exception e)
            {
                authorizationResponse.AuthorizationCode = string.Empty;
                Logger.Log.Debug("responseObject.AuthorizationCode exception",e);
            }

            try
            {
                // The number is padded to at least three digits, so 7 becomes "007" and 1234 stays
                // "1234"; "000" is used only if formatting throws.
                authorizationResponse.TransactionNumber = response.TransactionNumber.ToString("000");
            }
            catch (Exception e)
            {
                authorizationResponse.TransactionNumber ="000";
                Logger.Log.Debug("responseObject.TransactionNumber exception",e);
            }

            try
            {
                authorizationResponse.TransactionIdentifier = response.TransactionIdentifier ??string.Empty;
            }
            catch (Exception e)
            {
                authorizationResponse.TransactionIdentifier = string.Empty;
                Logger.Log.Debug("responseObject.TransactionIdentifier exception",e);
            }

            try
            {
                // The card type is filled from the reply's company name; unlike most string
                // fields, a null here is kept as null.
                authorizationResponse.CardType = response.CompanyName;
            }
            catch (Exception e)
            {
                authorizationResponse.CardType = string.Empty;
                Logger.Log.Debug("responseObject.CardType exception",e);
            }

            try
            {
                authorizationResponse.CardNumber = response.CardNumber;
            }
            catch (Exception e)
            {
                authorizationResponse.CardNumber = string.Empty;
                Logger.Log.Debug("responseObject.CardNumber exception",e);
            }

            try
            {
                authorizationResponse.TID = response.TID;
            }
            catch (Exception e)
            {
                authorizationResponse.TID = string.Empty;
                Logger.Log.Debug("responseObject.responseObject exception",e);
            }

            try
            {
                // A missing amount becomes 0, so callers cannot tell an absent amount from a zero
                // amount.
                authorizationResponse.Amount1 = response.Amount1 ?? 0;
            }
            catch (Exception e)
            {
                authorizationResponse.Amount1 = 0;
                Logger.Log.Debug("responseObject.Amount1 exception", e);
            }
            
            try
            {
                authorizationResponse.Amount2= response.Amount2 ?? 0;
            }
            catch (Exception e)
            {
                authorizationResponse.Amount2 = 0;
                Logger.Log.Debug("responseObject.Amount2 exception", e);
            }
            
            try
            {
                authorizationResponse.MerchantAddress= response.MerchantAddress;
            }
            catch (Exception e)
            {
                authorizationResponse.MerchantAddress = string.Empty;
                Logger.Log.Debug("responseObject.MerchantAddress exception",e);
            }

            try
            {
                authorizationResponse.MerchantName= response.MerchantName;
            }
            catch (Exception e)
            {
                authorizationResponse.MerchantName = string.Empty;
                Logger.Log.Debug("responseObject.MerchantName exception",e);
            }

            try
            {
                authorizationResponse.UID= response.UID;
            }
            catch (Exception e)
            {
                authorizationResponse.UID = string.Empty;
                Logger.Log.Debug("responseObject.UID exception",e);
            }

            try
            {
                authorizationResponse.TransactionName= response.TransactionName;
            }
            catch (Exception e)
            {
                authorizationResponse.TransactionName = string.Empty;
                Logger.Log.Debug("responseObject.TransactionName exception",e);
            }

            try
            {
                // Without a terminal time stamp, the local time at conversion is used.
                authorizationResponse.TransactionDateTime= response.TransactionDateTime??DateTime.Now;
            }
            catch (Exception e)
            {
                authorizationResponse.TransactionDateTime = DateTime.Now;
                Logger.Log.Debug("responseObject.TransactionDateTime exception",e);
            }

            try
            {
                authorizationResponse.ExpirationDate = response.ExpirationDate;
            }
            catch (Exception e)
            {
                // "00/00" is used only when reading the property throws; a null expiry is copied
                // as null.
                authorizationResponse.ExpirationDate = "00/00";
                Logger.Log.Debug("responseObject.ExpirationDate exception",e);
            }

            try
            {
                // The enum's underlying value is cast to a char and becomes a one-character
                // string; no value gives an empty string.
                authorizationResponse.CardDataSource = response.CardDataSource.HasValue ? char.ToString((char)response.CardDataSource.Value) : String.Empty ;
            }
            catch (Exception e)
            {
                authorizationResponse.CardDataSource = string.Empty;
                Logger.Log.Debug("responseObject.CardDataSource exception",e);
            }

            try
            {
                authorizationResponse.CardReaderInfo = string.Empty;
                // Contactless gives "Contactless", MSR or ICC gives "Chip", and any other source
                // or no source leaves an empty string.
                if (response.CardDataSource.HasValue && response.CardDataSource == CardDataSourceField.Contactless && response.CardDataSource.HasValue)
                {
                    authorizationResponse.CardReaderInfo = "Contactless";
                }
                else if (
                    (response.CardDataSource == CardDataSourceField.MSR && response.CardDataSource.HasValue) ||
                    (response.CardDataSource == CardDataSourceField.ICC && response.CardDataSource.HasValue))
                {
                    authorizationResponse.CardReaderInfo = "Chip";
                }
            }
            catch
            {
                authorizationResponse.CardReaderInfo = string.Empty;
            }

            try
            {
                authorizationResponse.ApplicationLabel = response.ApplicationLabel ?? string.Empty;
            }
            catch (Exception e)
            {
                authorizationResponse.ApplicationLabel = string.Empty;
                Logger.Log.Debug("responseObject.ApplicationLabel exception",e);
            }

            try
            {
                authorizationResponse.AID = response.AID ?? string.Empty;
            }
            catch (Exception e)
            {
                authorizationResponse.AID = string.Empty;
                Logger.Log.Debug("responseObject.AID exception",e);
            }

            try
            {
                authorizationResponse.CurrencySymbol = response.CurrencySymbol;
            }
            catch (Exception e)
            {
                authorizationResponse.CurrencySymbol = string.Empty;
                Logger.Log.Debug("responseObject.CurrencySymbol exception",e);
            }

            try
            {
                // Both display fields read the same terminal message but use different fallbacks:
                // "NONE" when it is null and "EXCEPTION" when reading fails. The host field
                // therefore shows whether the terminal actually sent a message.
                authorizationResponse.DisplayMessageHost = response.DisplayMessage ?? "NONE";
            }
            catch
            {
                authorizationResponse.DisplayMessageHost = "EXCEPTION";
            }

            try
            {
                // When no message was sent, this field holds the fixed fallback text instead of
                // null, so it can be shown to the user directly.
                authorizationResponse.DisplayMessage = response.DisplayMessage ?? "ODBIJENO";
            }
            catch (Exception e)
            {
                authorizationResponse.DisplayMessage = "ODBIJENO";
                Logger.Log.Debug("responseObject.DisplayMessage exception",e);
            }

            try
            {
                authorizationResponse.PinEntryStatus = response.PINEntryStatus ?? false;
            }
            catch (Exception e)
            {
                authorizationResponse.PinEntryStatus = false;
                Logger.Log.Debug("responseObject.PinEntryStatus exception",e);
            }

            // Set outside any try block, so the caller's status is always applied.
            authorizationResponse.ResponseStatusType = statusType;

            try
            {
                authorizationResponse.Acquirer = response.Acquirer??string.Empty;
            }
            catch (Exception e)
            {
                authorizationResponse.Acquirer = string.Empty;
                Logger.Log.Debug("responseObject.Acquirer exception",e);
            }

            try
            {
                // Padded the same way as the transaction number: 5 gives "005".
                authorizationResponse.BatchNumber = response.BatchNumber.ToString("000");
            }
            catch (Exception e)
            {
                authorizationResponse.BatchNumber = "000";
                Logger.Log.Debug("responseObject.BatchNumber exception",e);
            }
            
            try
            {
                authorizationResponse.SignatureRequired = response.SignatureRequired ?? false;
            }
            catch (Exception e)
            {
                authorizationResponse.SignatureRequired = false;
                Logger.Log.Debug("responseObject.SignatureRequired exception", e);
            }

            // A null subscription string becomes empty, which gives an empty SubscriptionId, 0 and
            // DateTime.MinValue. Otherwise, only the first three ';' fields are used; for example,
            // "AB1;1250;" gives id "AB1" and remaining value 12.50, and the empty date falls back
            // to MinValue. Unlike the fields above, an exception here propagates to the caller.
            var dataManager = new AuthorizationResponseSubscriptionDataManager(response.SubscriptionData??String.Empty);

            authorizationResponse.ResponseSubscriptionData = dataManager.GetAuthorizationResponseSubscriptionData();

            return authorizationResponse;

        }
    }
}
