/*
 * Turns a Dratetia terminal's IAuthorisationResponse into the POS AuthorizationReponse used for
 * slips and records. Convert is the only public entry: it calls OnConvert to map the fields, logs
 * the result in five info lines, and falls back to Empty() on any exception. OnConvert itself also
 * returns Empty() for a null response or one without a PAN, so every failed or unusable response
 * reaches callers as the same placeholder, with an empty CardNumber and TransactionFlag "04". The
 * slip printer treats an empty CardNumber as nothing to print.
 */
using System;

using PririDex;

namespace Albeno.Pos.Devices
{
    internal class DratetiaAuthorizationResponseConverter
    {
        /// <summary>
        /// The try block covers both the mapping and the logging, so a failure in either gives the
        /// caller Empty() instead of an exception. The log lines read only the converted object,
        /// not the raw response.
        /// </summary>
        public static AuthorizationReponse Convert(IAuthorisationResponse response)
        {
            try
            {
                AuthorizationReponse authorization = OnConvert(response);

                Logger.Log.InfoFormat("1.DratetiaAuthorizationResponseConverter.Convert ==> EMVApplicationName:{0}, AuthorizationCode:{1}, BatchNumber:{2}, CardNumber:{3}, NeedValidation:{4}",
                    authorization.CompanyName,
                    authorization.AuthorizationCode,
                    authorization.BatchNumber,
                    authorization.CardNumber,
                    authorization.NeedValidation);
                Logger.Log.InfoFormat("2.DratetiaAuthorizationResponseConverter.Convert ==> CardReaderInfo:{0}, CardType:{1}, CurrencySymbol:{2}, DisplayMessage:{3}, Installments:{4}, GracePeriod:{5}",
                    authorization.CardReaderInfo,
                    authorization.CardType,
                    authorization.CurrencySymbol,
                    authorization.DisplayMessage,
                    authorization.Installments,
                    authorization.GracePeriod);
                Logger.Log.InfoFormat("3.DratetiaAuthorizationResponseConverter.Convert ==> ExpirationDate:{0}, MerchantAddress:{1}, MerchantName:{2}, PinEntryStatus:{3}, SignatureLine:{4}",
                    authorization.ExpirationDate,
                    authorization.MerchantAddress,
                    authorization.MerchantName,
                    authorization.PinEntryStatus,
                    authorization.SignatureLine);
                // Date and time are logged as one value joined by a space, in the dd.MM.yyyy and
                // HH:mm:ss forms that OnConvert builds.
                Logger.Log.InfoFormat("4.DratetiaAuthorizationResponseConverter.Convert ==> TransactionDateTime:{0}, TransactionIdentifier:{1}, TransactionName:{2}, TransactionNumber:{3}, UID:{4}",
                    authorization.TransactionDate + " " + authorization.TransactionTime,
                    authorization.TransactionIdentifier,
                    authorization.TransactionName,
                    authorization.TransactionNumber,
                    authorization.MidNumber);
                Logger.Log.InfoFormat("5.DratetiaAuthorizationResponseConverter.Convert ==> Acquirer:{0}, AID:{1}, Amount1:{2}, Amount2:{3}, TID:{4}",
                    authorization.Acquirer,
                    authorization.Aid,
                    authorization.Amount1,
                    authorization.Amount2,
                    authorization.TID);

                return authorization;
            }
            catch (Exception exception)
            {
                Albeno.Pos.SCO.OnLogger.OnDebugLog("DratetiaAuthorizationResponseConverter.Convert Exception has been thrown.", exception);
                return Empty();
            }
        }


        /// <summary>
        /// Maps the response field by field. Most optional strings are coalesced to empty, which
        /// lets the slip code call Trim and Split on them without a null check. On the early-return
        /// paths the object created first is dropped and a fresh Empty() is returned instead.
        /// </summary>
        private static AuthorizationReponse OnConvert(IAuthorisationResponse response)
        {
            AuthorizationReponse authorization = new AuthorizationReponse();
            Logger.Log.Debug("DratetiaAuthorizationResponseConverter.Convert ==> IAuthorizationResponse to AuthorizationReponse");

            if (response == null)
            {
                Albeno.Pos.SCO.OnLogger.OnDebugLog("DratetiaAuthorizationResponseConverter.Convert ==> IAuthorizationResponse to AuthorizationReponse");
                return Empty();
            }

            // A response without a PAN is treated as no transaction: the placeholder's empty
            // CardNumber makes NonFiscalPrintDratetiaSale.PrintSlip return null.
            if (string.IsNullOrEmpty(response.PAN))
            {
                Albeno.Pos.SCO.OnLogger.OnDebugLog("DratetiaAuthorizationResponseConverter.Convert ==> response.CardNumber is null or empty");
                return Empty();
            }

            authorization.AuthorizationCode = response.AuthorizationSequence ?? string.Empty;
            authorization.TransactionNumber = response.InvoiceNumber.ToString();
            authorization.CardType = response.CardName ?? string.Empty;
            authorization.CardNumber = response.PAN ?? string.Empty;
            // Invoice number and sequence are joined with a dash: invoice 17 and sequence "A1"
            // give "17-A1". A null sequence is formatted as empty, giving "17-".
            authorization.TransactionIdentifier = string.Format("{0}-{1}", response.InvoiceNumber, response.AuthorizationSequence);
            authorization.TID = response.HostLogicalId ?? string.Empty;

            // MerchantAddress is built as NewLine-separated lines: address 1, optional address 2,
            // postcode and city on one line, country, then phone. Each part is appended only when
            // present. PrintSlip splits on the same Environment.NewLine, so the two must stay in
            // step.
            authorization.MerchantName = response.MerchantName ?? string.Empty;
            authorization.MerchantAddress = response.MerchantAddress1 ?? string.Empty;
            if (!string.IsNullOrEmpty(response.MerchantAddress2))
            {
                authorization.MerchantAddress += Environment.NewLine + response.MerchantAddress2;
            }
            // Postcode and city share one line: postcode "1000" and city "Town" give "1000 Town".
            // A postcode alone gives "1000 ", which is not whitespace-only and still prints.
            string addressCityLocation = "";
            if (!string.IsNullOrEmpty(response.MerchantPostCode))
            {
                addressCityLocation = response.MerchantPostCode + " ";
            }
            if (!string.IsNullOrEmpty(response.MerchantCity))
            {
                addressCityLocation += response.MerchantCity;
            }
            if (!string.IsNullOrWhiteSpace(addressCityLocation))
            {
                authorization.MerchantAddress += Environment.NewLine + addressCityLocation;
            }
            if (!string.IsNullOrEmpty(response.MerchantCountry))
            {
                authorization.MerchantAddress += Environment.NewLine + response.MerchantCountry;
            }
            if (!string.IsNullOrEmpty(response.MerchantPhone))
            {
                // The phone's "+386 (0)" prefix is written without its inner space.
                authorization.MerchantAddress += Environment.NewLine + response.MerchantPhone.Replace("+386 (0)", "+386(0)");
            }

            // Storno, CashBack and Refund get their own labels, and any other type gets the sale
            // label. " NA RATE" is appended further down once instalments are known, so this
            // choice must run first.
            if (response.TransactionType == TransactionType.Storno)
            {
                authorization.TransactionName = "STORNO";
            }
            else if (response.TransactionType == TransactionType.CashBack)
            {
                authorization.TransactionName = "PRODAJA - CASHBACK";
            }
            else if (response.TransactionType == TransactionType.Refund)
            {
                authorization.TransactionName = "REFUNDACIJA";
            }
            else
            {
                authorization.TransactionName = "PRODAJA";
            }

            authorization.BatchNumber = response.BatchNumber.ToString();
            // Date and time are formatted by hand with zero padding into dd.MM.yyyy and HH:mm:ss.
            // Day 5 and month 3 give "05.03." plus the four-digit year, and 9:07:03 gives
            // "09:07:03". The slip prints these strings as they are.
            authorization.TransactionDate = string.Format("{0}.{1}.{2}", response.TransactionDate.Day.ToString("00"), response.TransactionDate.Month.ToString("00"), response.TransactionDate.Year.ToString("0000"));
            authorization.TransactionTime = string.Format("{0}:{1}:{2}", response.TransactionDate.Hour.ToString("00"), response.TransactionDate.Minute.ToString("00"), response.TransactionDate.Second.ToString("00"));
            authorization.ExpirationDate = response.CardExpirationDate;
            authorization.MidNumber = response.MID.Trim();
            authorization.CompanyName = response.EMVApplicationName ?? string.Empty;
            // SignatureLine is "1" only when VerificationInfo is exactly "signature required" in
            // any letter case, which makes the slip print a signature area; otherwise it is "0".
            authorization.SignatureLine = !string.IsNullOrEmpty(response.VerificationInfo) && response.VerificationInfo.ToLower() == "signature required" ? "1" : "0";
            authorization.CurrencySymbol = response.CurrencyLabel ?? string.Empty;
            authorization.Aid = response.EMVAID ?? string.Empty;

            // Only CommandResponseStatusType.Ok counts as approved here. Every other status is
            // logged and labelled declined, and the same test drives TransactionFlag below.
            if (response.ResponseStatusType == CommandResponseStatusType.Ok)
            {
                authorization.DisplayMessage = "ODOBRENO";
            }
            else
            {
                Albeno.Pos.SCO.OnLogger.OnDebugLog("DratetiaAuthorizationResponseConverter.Convert ==> response.ResponseStatusType equals ---> " + response.ResponseStatusType);
                authorization.DisplayMessage = "ODBIJENO";
            }

            // The cast to decimal comes before dividing by 100, so the fraction is kept: 1250
            // becomes 12.50. Amount2 is fixed at 0, which keeps the slip's split-amount lines from
            // printing.
            authorization.Amount1 = (decimal)response.AuthorizedAmount / 100;
            authorization.Amount2 = 0;
            authorization.Acquirer = response.AcquirerName ?? string.Empty;
            authorization.ECRProtocolType = ECRProtocolType.Dratetia;
            // The flag is "00" for Ok and "04" otherwise. Empty() also uses "04", so placeholders
            // carry the same flag as declines.
            authorization.TransactionFlag = response.ResponseStatusType == CommandResponseStatusType.Ok ? "00" : "04";

            // Entry mode is chosen in order: contactless wins, then an EMV AID means chip, and
            // with neither the card is reported as read by the magnetic stripe reader.
            if (response.ContactlessDevice)
            {
                authorization.CardReaderInfo = "contactless";
            }
            else if (!string.IsNullOrEmpty(response.EMVAID))
            {
                authorization.CardReaderInfo = "PAN entry : ICC";
            }
            else
            {
                authorization.CardReaderInfo = "PAN entry : MSR";
            }

            // PinEntryStatus is a case-insensitive substring test on VerificationInfo for "pin
            // verified". When true, the slip adds a PIN verification line.
            authorization.PinEntryStatus = !string.IsNullOrEmpty(response.VerificationInfo) && response.VerificationInfo.ToLower().Contains("pin verified");
            authorization.RemainingValue = 0;

            // Any positive InstalmentCount appends " NA RATE" to the name chosen above, so a sale
            // with 6 instalments becomes "PRODAJA NA RATE". PrintSlip also prefers this count over
            // its own argument.
            authorization.Installments = response.InstalmentCount;
            if (authorization.Installments > 0)
            {
                authorization.TransactionName += " NA RATE";
            }

            authorization.GracePeriod = response.GracePeriod;
            authorization.NeedValidation = response.NeedValidation;
            authorization.RetrievalReferenceNumber = string.IsNullOrEmpty(response.ReferenceNumber) ? string.Empty : response.ReferenceNumber;
            authorization.EmvData = string.IsNullOrEmpty(response.EMVTSI) ? string.Empty : response.EMVTSI;
            authorization.EMVTVR = string.IsNullOrEmpty(response.EMVTVR) ? string.Empty : response.EMVTVR;
            authorization.VerificationInfo = string.IsNullOrEmpty(response.VerificationInfo) ? string.Empty : response.VerificationInfo;
            authorization.TherminalId = response.TerminalId;
            authorization.ApprovalCode = response.ApprovalCode;
            authorization.AuthorizationSequence = response.AuthorizationSequence;
            authorization.Bank = string.IsNullOrEmpty(response.Bank) ? string.Empty : response.Bank;

            return authorization;
        }

        /// <summary>
        /// The placeholder returned on every failure path. All strings are empty or fixed defaults
        /// (date "01.01.0001", expiry "00/00"), amounts are 0, SignatureLine is "0" and
        /// TransactionFlag is "04". A new object is built on each call.
        /// </summary>
        private static AuthorizationReponse Empty()
        {
            return new AuthorizationReponse()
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
                ECRProtocolType = ECRProtocolType.Dratetia,
                TransactionFlag = "04",
                CardReaderInfo = string.Empty,
                PinEntryStatus = false,
                RemainingValue = 0,
                NeedValidation = false,
                RetrievalReferenceNumber = string.Empty,
                EmvData = string.Empty,
                EMVTVR = string.Empty,
                VerificationInfo = string.Empty,
                TherminalId = string.Empty,
                ApprovalCode = string.Empty,
                AuthorizationSequence = string.Empty,
                Bank =string.Empty
            };
        }
    }


}
