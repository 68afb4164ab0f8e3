/*
 * Builds a new AuthorisationResponse from a terminal library reply by copying each field, so
 * consumers never read the library type directly. Optional sub-objects and nullable values are
 * replaced by zeros and empty strings. The verification method, status and transaction type enums
 * are translated into the application's own text and enums. The caller's needValidation flag is
 * stamped on at the end. The method is static and keeps no state, so each call returns an
 * independent object.
 */
using Dratetia.ePay.Messages;

namespace PririDex
{
    /// <summary>
    /// Maps an Dratetia reply onto the application's response object and its status.
    /// </summary>
    public class AuthorizationResponseConverter
    {
        /// <summary>
        /// response must not be null. Apart from the field 68 lookup nothing here catches, so a
        /// null reply throws on the first property read.
        /// </summary>
        public static IAuthorisationResponse Convert(ePayTrRsp response, bool needValidation)
        {
            IAuthorisationResponse resp = new AuthorisationResponse();

            // Any exception while reading field 68 is swallowed and Bank becomes an empty string;
            // the rest of the conversion still runs.
            try
            {
                resp.Bank = response.GetFieldValue(68);
            }
            catch
            {
                resp.Bank = string.Empty;
            }
            // Scalar fields from here on are copied unchanged, so strings that are null in the
            // reply stay null in the result.
            resp.AcquirerName = response.AcquirerName;                            
            resp.AcquirerResponseCode = response.AcquirerResponseCode;            
            resp.AdditionalCardInfo = response.AdditionalCardInfo;                
            resp.ApprovalCode = response.ApprovalCode;                            
            resp.AuthorizationMessage = response.AuthorizationMessage;  
            resp.AuthorizationResultCode = response.AuthorizationResultCode;      
            resp.AuthorizationResultCodeString = response.AuthorizationResultCodeString;
            resp.AuthorizationSequence = response.AuthorizationSequence;          
            resp.AuthorizedAmount = response.AuthorizedAmount;                    
            resp.BatchNumber = response.BatchNumber;                              
            resp.CardExpirationDate = response.CardExpirationDate;                
            resp.CardIssuerMerchantId = response.CardIssuerMerchantId;            
            resp.CardName = response.CardName;                                    
            // A reply without cashback gives 0, so 0 means either no cashback or a zero amount.
            resp.CashbackAmount = response.CashbackAmount.HasValue ? response.CashbackAmount.Value : 0;
            resp.ContactlessDevice = response.ContactlessDevice;
            resp.CurrencyLabel = response.CurrencyLabel;                          

            //DCC
            if (response.DCC != null)
            {                                                 
                // When DCC data exists, its amount, margin and reference number are ints and its
                // rate is a decimal, all copied without conversion.
                resp.DCCAmount = response.DCC.Amount;                             
                resp.DCCCurrencyCode = response.DCC.CurrencyCode;                 
                resp.DCCCurrencyLabel = response.DCC.CurrencyLabel;               
                resp.DCCExchangeMargin = response.DCC.ExchangeMargin;             
                resp.DCCExchangeRate = response.DCC.ExchangeRate;                 
                resp.DCCProvider = response.DCC.Provider;                         
                resp.DCCReferenceNumber = response.DCC.ReferenceNumber;
            }
            else
            {
                // A reply without DCC data gets 0 for the numeric fields and empty strings for the
                // texts, so readers can skip null checks on them.
                resp.DCCAmount = 0;
                resp.DCCCurrencyCode = string.Empty;
                resp.DCCCurrencyLabel = string.Empty;
                resp.DCCExchangeMargin = 0;
                resp.DCCExchangeRate = 0;
                resp.DCCProvider = string.Empty;
                resp.DCCReferenceNumber = 0;
            }
                

            //EMV Chip data 
            if (response.EmvData != null)
            {                                            
                // Each chip value is copied as a string, without parsing or reformatting.
                resp.EMVAID = response.EmvData.AID;                                   
                resp.EMVApplicationName = response.EmvData.ApplicationName;           
                resp.EMVAppTransactionNumber = response.EmvData.AppTransactionNumber; 
                resp.EMVCryptogram = response.EmvData.Cryptogram;                     
                resp.EMVCryptoInfoData = response.EmvData.CryptoInfoData;             
                resp.EMVCVR = response.EmvData.CVR;                                   
                resp.EMVIssuerApplicationData = response.EmvData.IssuerApplicationData;
                resp.EMVTransactionType = response.EmvData.TransactionType;           
                resp.EMVTSI = response.EmvData.TSI;                                   
                resp.EMVTVR = response.EmvData.TVR;                                   
                resp.EMVUnpredictedNumber = response.EmvData.UnpredictedNumber;    
            }
            else
            {
                // Without EMV data, all eleven EMV fields become empty strings.
                resp.EMVAID = string.Empty;
                resp.EMVApplicationName = string.Empty;
                resp.EMVAppTransactionNumber = string.Empty;
                resp.EMVCryptogram = string.Empty;
                resp.EMVCryptoInfoData = string.Empty;
                resp.EMVCVR = string.Empty;
                resp.EMVIssuerApplicationData = string.Empty;
                resp.EMVTransactionType = string.Empty;
                resp.EMVTSI = string.Empty;
                resp.EMVTVR = string.Empty;
                resp.EMVUnpredictedNumber = string.Empty;
            }
                

            //Merchant data
            if (response.Merchant != null)
            {                                               
                resp.MerchantAddress1 = response.Merchant.Address1;                  
                resp.MerchantAddress2 = response.Merchant.Address2;                  
                resp.MerchantCity = response.Merchant.City;                           
                resp.MerchantCountry = response.Merchant.Country;                     
                resp.MerchantName = response.Merchant.Name;                           
                resp.MerchantPhone = response.Merchant.Phone;                         
                resp.MerchantPostCode = response.Merchant.PostCode;                   
                resp.MerchantTitle = response.Merchant.Title;    
            }
            else
            {
                // The merchant block follows the same rule: all eight fields are empty when it is
                // absent.
                resp.MerchantAddress1 = string.Empty;
                resp.MerchantAddress2 = string.Empty;
                resp.MerchantCity = string.Empty;
                resp.MerchantCountry = string.Empty;
                resp.MerchantName = string.Empty;
                resp.MerchantPhone = string.Empty;
                resp.MerchantPostCode = string.Empty;
                resp.MerchantTitle = string.Empty;
            }
                           
            // A missing grace period becomes 0, matching the cashback rule.
            resp.GracePeriod = response.GracePeriod.HasValue ? response.GracePeriod.Value : 0;
            // HostLogicalId, unlike GracePeriod, is copied without a default, so it may be null.
            resp.HostLogicalId = response.HostLogicalId;

            resp.InstalmentCount = response.InstalmentCount;
            resp.InvoiceNumber = response.InvoiceNumber;
            resp.MID = response.MID;
            resp.PAN = response.PAN;
            resp.ReferenceNumber = response.ReferenceNumber;
            resp.RequestedAmount = response.RequestedAmount;
            resp.SelectedLanguage = response.SelectedLanguage;
            resp.TerminalId = response.TerminalId;
            // TransactionDate is taken as the library reports it, with no time zone conversion.
            resp.TransactionDate = response.TransactionDate;
            resp.PinBlock = response.PinBlock;
            resp.PrintAuthorizationResultCode = response.PrintAuthorizationResultCode;


            // The three named methods each get a fixed text. Any other value of the enum falls
            // through to the last branch.
            if (response.VerificationMethod == ePayTrRsp.CardholderVerificationMethod.PinVerified)
            {
                resp.VerificationInfo = "PIN verified";
            }
            else if (response.VerificationMethod == ePayTrRsp.CardholderVerificationMethod.SignatureRequired)
            {
                resp.VerificationInfo = "Signature required";
            }
            else if (response.VerificationMethod == ePayTrRsp.CardholderVerificationMethod.ConfirmationCodeVerified)
            {
                resp.VerificationInfo = "Confirmation code verified";
            }
            else
            {
                resp.VerificationInfo = "No CMV";
            }

            // ApprovedPartialAmount counts as Success; callers must compare AuthorizedAmount with
            // RequestedAmount to spot a partial approval.
            if (response.Status == ePayTrRsp.TransactionStatus.Approved ||
                response.Status == ePayTrRsp.TransactionStatus.ApprovedPartialAmount)
            {
                resp.ResponseStatusType = CommandResponseStatusType.Success;
            }
            else
            {
                resp.ResponseStatusType = CommandResponseStatusType.Rejected;
            }

            // Only Sale and Void map to a known type; every other terminal type stays Unknown.
            resp.TransactionType = TransactionType.Unknown;

            // These are two separate checks rather than else-if. Since Type holds one value, at
            // most one of them fires, and the later one cannot overwrite the earlier.
            if (response.Type == ePayTrRsp.TransactionType.Sale)
            {
                resp.TransactionType = TransactionType.Sale;
            }

            if (response.Type == ePayTrRsp.TransactionType.Void)
            {
                resp.TransactionType = TransactionType.Void;
            }

            // Copied from the argument, not the reply, so the same reply can be converted with
            // either setting.
            resp.NeedValidation = needValidation;

            return resp;
        }
    }
}
