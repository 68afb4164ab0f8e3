/*
 * Turns a PririDex authorisation response from the Dratetia terminal into the till's
 * AuthorizationReponse. Convert is the public entry point: it calls OnConvert to copy and reformat
 * the fields, then writes the result to the log in five batches. OnConvert returns the blank
 * record from Empty when the response is null or has no PAN. Any exception thrown during
 * conversion or logging also ends in Empty, so callers get a filled object instead of an
 * exception. Each result is tagged with the Dratetia protocol type, and a declined or blank result
 * carries transaction flag "04".
 */
namespace Albeno.Pos.Devices
{
    using Albeno.Pos.SCO;
    using System;

    /// <summary>
    /// Maps an Dratetia terminal response onto the till's AuthorizationReponse.
    /// </summary>
    internal class DratetiaAuthorizationResponseConverter
    {
        /// <summary>
        /// Conversion and logging failures do not escape. The try block covers both OnConvert and
        /// the log calls, so even a logging fault discards the converted data and returns Empty().
        /// </summary>
        public static AuthorizationReponse Convert(PririDex.IAuthorisationResponse response)
        {
            try
            {
                AuthorizationReponse authorizationReponse = OnConvert(response);

                Logger.Log.InfoFormat("1.DratetiaAuthorizationResponseConverter.Convert ==> EMVApplicationName:{0}, AuthorizationCode:{1}, BatchNumber:{2}, CardNumber:{3}, NeedValidation:{4}",
                    authorizationReponse.CompanyName,
                    authorizationReponse.AuthorizationCode,
                    authorizationReponse.BatchNumber,
                    authorizationReponse.CardNumber,
                    authorizationReponse.NeedValidation);
                
                Logger.Log.InfoFormat("2.DratetiaAuthorizationResponseConverter.Convert ==> CardReaderInfo:{0}, CardType:{1}, CurrencySymbol:{2}, DisplayMessage:{3}, Installments:{4}, GracePeriod:{5}",
                    authorizationReponse.CardReaderInfo,
                    authorizationReponse.CardType,
                    authorizationReponse.CurrencySymbol,
                    authorizationReponse.DisplayMessage,
                    authorizationReponse.Installments,
                    authorizationReponse.GracePeriod);
                
                Logger.Log.InfoFormat("3.DratetiaAuthorizationResponseConverter.Convert ==> ExpirationDate:{0}, MerchantAddress:{1}, MerchantName:{2}, PinEntryStatus:{3}, SignatureLine:{4}",
                    authorizationReponse.ExpirationDate,
                    authorizationReponse.MerchantAddress,
                    authorizationReponse.MerchantName,
                    authorizationReponse.PinEntryStatus,
                    authorizationReponse.SignatureLine);

                // Date and time are joined with a space into one log field, and the UID label
                // prints MidNumber.
                Logger.Log.InfoFormat("4.DratetiaAuthorizationResponseConverter.Convert ==> TransactionDateTime:{0}, TransactionIdentifier:{1}, TransactionName:{2}, TransactionNumber:{3}, UID:{4}",
                    (authorizationReponse.TransactionDate + " " + authorizationReponse.TransactionTime),
                    authorizationReponse.TransactionIdentifier,
                    authorizationReponse.TransactionName,
                    authorizationReponse.TransactionNumber,
                    authorizationReponse.MidNumber);
                
                Logger.Log.InfoFormat("5.DratetiaAuthorizationResponseConverter.Convert ==> Acquirer:{0}, AID:{1}, Amount1:{2}, Amount2:{3}, TID:{4}",
                   authorizationReponse.Acquirer,
                   authorizationReponse.Aid,
                   authorizationReponse.Amount1,
                   authorizationReponse.Amount2,
                   authorizationReponse.TID);

                return authorizationReponse;
            }
            catch (System.Exception ex1)
            {
                OnLogger.OnDebugLog("DratetiaAuthorizationResponseConverter.Convert Exception has been thrown.", ex1);
                return Empty();
            }
        }

        /// <summary>
        /// Builds the record field by field and replaces most null strings from the terminal with
        /// string.Empty. The two early returns hand back Empty() rather than the partly built ret.
        /// </summary>
        private static AuthorizationReponse OnConvert(PririDex.IAuthorisationResponse response)
        {
            AuthorizationReponse ret = new AuthorizationReponse();
            Logger.Log.Debug("DratetiaAuthorizationResponseConverter.Convert ==> IAuthorizationResponse to AuthorizationReponse");
            if (response == null)
            {
                OnLogger.OnDebugLog("DratetiaAuthorizationResponseConverter.Convert ==> IAuthorizationResponse to AuthorizationReponse");
                return Empty();
            }
            // A response without a card number is treated as no transaction and yields the blank
            // record.
            if (string.IsNullOrEmpty(response.PAN))
            {
                OnLogger.OnDebugLog("DratetiaAuthorizationResponseConverter.Convert ==> response.CardNumber is null or empty");
                return Empty();
            }
            ret.AuthorizationCode = response.AuthorizationSequence == null ? string.Empty : response.AuthorizationSequence;
            ret.TransactionNumber = response.InvoiceNumber.ToString();
            ret.CardType = response.CardName == null ? string.Empty : response.CardName;
            ret.CardNumber = response.PAN == null ? string.Empty : response.PAN;
            // Combines invoice number and authorization sequence: invoice 42 with sequence "A7"
            // gives "42-A7", and a null sequence leaves a trailing dash, "42-".
            ret.TransactionIdentifier = string.Format("{0}-{1}", response.InvoiceNumber, response.AuthorizationSequence);
            ret.TID = response.HostLogicalId == null ? string.Empty : response.HostLogicalId;
            ret.MerchantName = response.MerchantName == null ? string.Empty : response.MerchantName;
            ret.MerchantAddress = response.MerchantAddress1 == null ? string.Empty : response.MerchantAddress1;
            if (!string.IsNullOrEmpty(response.MerchantAddress2)) ret.MerchantAddress += Environment.NewLine + response.MerchantAddress2;
            string rtemp = "";
            // The postcode gets a trailing space only so the city can follow it. Postcode "1000"
            // with no city leaves "1000 ", which is not whitespace-only and is still appended.
            if (!string.IsNullOrEmpty(response.MerchantPostCode)) rtemp = response.MerchantPostCode + " ";
            if (!string.IsNullOrEmpty(response.MerchantCity)) rtemp += response.MerchantCity;
            if (!string.IsNullOrWhiteSpace(rtemp)) ret.MerchantAddress += Environment.NewLine + rtemp;
            if (!string.IsNullOrEmpty(response.MerchantCountry)) ret.MerchantAddress += Environment.NewLine + response.MerchantCountry;
            // The phone number's "+386 (0)" prefix is tightened to "+386(0)" before it is
            // appended.
            if (!string.IsNullOrEmpty(response.MerchantPhone)) ret.MerchantAddress += Environment.NewLine + response.MerchantPhone.Replace("+386 (0)", "+386(0)");

            // Void, cashback sale and refund get their own names, and every other type falls
            // through to "PRODAJA". The installment suffix is added further down, after this
            // choice.
            if (response.TransactionType == PririDex.TransactionType.Void)
                ret.TransactionName = "STORNO";
            else if (response.TransactionType == PririDex.TransactionType.SaleWithCashback)
            {
                ret.TransactionName = "PRODAJA - CASHBACK";
            }
            else if (response.TransactionType == PririDex.TransactionType.Refund)
            {
                ret.TransactionName = "REFUNDACIJA";
            }
            else
                ret.TransactionName = "PRODAJA";
            ret.BatchNumber = response.BatchNumber.ToString();
            // Both strings are built from zero-padded parts: day.month.year with a four-digit
            // year, and hour:minute:second. These are the same layouts Empty() uses for its
            // placeholders.
            ret.TransactionDate = response.TransactionDate.Day.ToString("00") + "." + response.TransactionDate.Month.ToString("00") + "." + response.TransactionDate.Year.ToString("0000");
            ret.TransactionTime = response.TransactionDate.Hour.ToString("00") + ":" + response.TransactionDate.Minute.ToString("00") + ":" + response.TransactionDate.Second.ToString("00");
            ret.ExpirationDate = response.CardExpirationDate;
            // Trim is called on MID directly, so a null MID throws here and Convert returns
            // Empty() instead.
            ret.MidNumber = response.MID.Trim();
            ret.CompanyName = response.EMVApplicationName == null ? string.Empty : response.EMVApplicationName;
            // "1" only when VerificationInfo equals "signature required" ignoring case; any other
            // text, or none, gives "0".
            ret.SignatureLine = (!string.IsNullOrEmpty(response.VerificationInfo) && response.VerificationInfo.ToLower() == "signature required") ? "1" : "0";
            ret.CurrencySymbol = response.CurrencyLabel == null ? string.Empty : response.CurrencyLabel;
            ret.Aid = response.EMVAID == null ? string.Empty : response.EMVAID;
            // Only a Success status counts as approved; every other status is logged and shown as
            // declined. TransactionFlag below follows the same split, with "00" and "04".
            if (response.ResponseStatusType == PririDex.CommandResponseStatusType.Success)
                ret.DisplayMessage = "ODOBRENO";
            else
            {
                OnLogger.OnDebugLog("DratetiaAuthorizationResponseConverter.Convert ==> response.ResponseStatusType equals ---> " + response.ResponseStatusType);
                ret.DisplayMessage = "ODBIJENO";
            }
            // AuthorizedAmount is divided by 100. Casting to decimal first keeps the fraction, so
            // 12345 becomes 123.45 rather than an integer quotient.
            ret.Amount1 = ((decimal)response.AuthorizedAmount) / 100;
            ret.Amount2 = 0;
            ret.Acquirer = response.AcquirerName == null ? string.Empty : response.AcquirerName;
            ret.ECRProtocolType = ECRProtocolType.Dratetia;
            ret.TransactionFlag = response.ResponseStatusType == PririDex.CommandResponseStatusType.Success ? "00" : "04";
            // Contactless takes precedence. Otherwise a present EMV AID marks an ICC read and its
            // absence an MSR read.
            if (response.ContactlessDevice)
                ret.CardReaderInfo = "contactless";
            else if (!string.IsNullOrEmpty(response.EMVAID))
                ret.CardReaderInfo = "PAN entry : ICC";
            else
                ret.CardReaderInfo = "PAN entry : MSR";
            // True when VerificationInfo contains "pin verified" in any case, so a longer status
            // text still matches, unlike the exact test used for the signature line.
            ret.PinEntryStatus = !string.IsNullOrEmpty(response.VerificationInfo) && response.VerificationInfo.ToLower().Contains("pin verified");
            ret.RemainingValue = 0;
            ret.Installments = response.InstalmentCount;
            // Any installment count above zero appends " NA RATE"; a plain sale with 3
            // installments is named "PRODAJA NA RATE".
            if (ret.Installments > 0) ret.TransactionName += " NA RATE";
            ret.GracePeriod = response.GracePeriod;
            ret.NeedValidation = response.NeedValidation;
            ret.RetrievalReferenceNumber = string.IsNullOrEmpty(response.ReferenceNumber) ? string.Empty : response.ReferenceNumber;
            ret.EmvData = string.IsNullOrEmpty(response.EMVTSI) ? string.Empty : response.EMVTSI;
            ret.EMVTVR = string.IsNullOrEmpty(response.EMVTVR) ? string.Empty : response.EMVTVR;
            ret.VerificationInfo = string.IsNullOrEmpty(response.VerificationInfo) ? string.Empty : response.VerificationInfo;
            // These three are copied as received, without the null-to-empty replacement used for
            // most other strings.
            ret.TherminalId = response.TerminalId;
            ret.ApprovalCode = response.ApprovalCode;
            ret.AuthorizationSequence = response.AuthorizationSequence;
            ret.Bank = string.IsNullOrEmpty(response.Bank) ? string.Empty : response.Bank;
            return ret;
        }

        /// <summary>
        /// Blank result for missing or unconvertible responses. Text fields are empty strings
        /// rather than null, amounts are zero, the flag is "04" as for a declined transaction, and
        /// the protocol type is still Dratetia.
        /// </summary>
        private static AuthorizationReponse Empty()
        {
            AuthorizationReponse ret = new AuthorizationReponse();
            ret.AuthorizationCode = string.Empty;
            ret.TransactionNumber = string.Empty;
            ret.CardType = string.Empty;
            ret.CardNumber = string.Empty;
            ret.TransactionIdentifier = string.Empty;
            ret.TID = string.Empty;
            ret.MerchantName = string.Empty;
            ret.MerchantAddress = string.Empty;
            ret.TransactionName = string.Empty;
            ret.BatchNumber = string.Empty;
            ret.TransactionDate = "01.01.0001";
            ret.TransactionTime = "00:00:00";
            ret.ExpirationDate = "00/00";
            ret.MidNumber = string.Empty;
            ret.CompanyName = string.Empty;
            ret.SignatureLine = "0";
            ret.CurrencySymbol = string.Empty;
            ret.Aid = string.Empty;
            ret.DisplayMessage = string.Empty;
            ret.Amount1 = 0;
            ret.Amount2 = 0;
            ret.Acquirer = string.Empty;
            ret.ECRProtocolType = ECRProtocolType.Dratetia;
            ret.TransactionFlag = "04";
            ret.CardReaderInfo = string.Empty;
            ret.PinEntryStatus = false;
            ret.RemainingValue = 0;
            ret.NeedValidation = false;
            ret.RetrievalReferenceNumber = string.Empty;
            ret.EmvData = string.Empty;
            ret.EMVTVR = string.Empty;
            ret.VerificationInfo = string.Empty;
            ret.TherminalId = string.Empty;
            ret.ApprovalCode = string.Empty;
            ret.AuthorizationSequence = string.Empty;
            ret.Bank = string.Empty;

            return ret;
        }
    }
}
