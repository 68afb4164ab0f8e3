using System;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// IAuthorizationResponse interface represents response for a 
    /// Authorize request.
    /// </summary>
    public interface IAuthorizationResponse
    {
        /// <summary>
        /// Card transaction number.
        /// </summary>
        string TransactionNumber { get; set; }

        /// <summary>
        /// Card transaction authorization code.
        /// </summary>
        string AuthorizationCode { get; set; }

        /// <summary>
        /// Card type.
        /// </summary>
        string CardType { get; set; }

        /// <summary>
        /// Card number.
        /// </summary>
        string CardNumber { get; set; }

        /// <summary>
        /// EMV transaction identifier.
        /// </summary>
        string TransactionIdentifier { get; set; }

        /// <summary>
        /// EMV terminal identifier.
        /// </summary>
        string TID { get; set; }
        
        /// <summary>
        /// Primary transaction amount; it is nullable and may be absent in a response.
        /// </summary>
        ulong? Amount1 { get; set; }

        /// <summary>
        /// Primary - transaction amount
        /// Secondary - cashback amount
        /// </summary>
        ulong? Amount2 { get; set; }

        /// <summary>
        /// Merchant address.
        /// </summary>
        string MerchantAddress { get; set; }

        /// <summary>
        /// Merchant name.
        /// </summary>
        string MerchantName { get; set; }

        /// <summary>
        /// Merchant identifier.
        /// </summary>
        string UID { get; set; }

        /// <summary>
        /// EMV transaction name.
        /// </summary>
        string TransactionName { get; set; }

        /// <summary>
        /// Card transaction date and time.
        /// </summary>
        /// <remarks>
        /// Transaction date format is in DD.MM.YY, while time is HH.MM.SS 
        /// formatted.
        /// </remarks>
        DateTime TransactionDateTime { get; set; }
        
        /// <summary>
        /// Card expiration date.
        /// </summary>
        string ExpirationDate { get; set; }

        /// <summary>
        /// Card data source.
        /// </summary>
        string CardDataSource { get; set; }

        /// <summary>
        /// EMV transaction application label.
        /// </summary>
        string ApplicationLabel { get; set; }

        /// <summary>
        /// Application identifier.
        /// </summary>
        string AID { get; set; }
        
        /// <summary>
        /// Currency symbol.
        /// </summary>
        string CurrencySymbol { get; set; }
        /// <summary>
        /// Display message.
        /// </summary>
        string DisplayMessage { get; set; }

        /// <summary>
        /// Indicates whether a pin code has been entered by a client.
        /// </summary>
        bool PinEntryStatus { get; set; }

        /// <summary>
        /// Status of an authorization request processing.
        /// </summary>
        CommandResponseStatusType ResponseStatusType { get; set; }

        /// <summary>
        /// Display message from the Host.
        /// </summary>
        string DisplayMessageHost { get; set; }

        /// <summary>
        /// Card reader information, may be null.
        /// </summary>
        string CardReaderInfo { get; set; }

        /// <summary>
        /// Filled only for 'Create subscription' and 'Cancel subscription', may be null.
        /// </summary>
        AuthorizationResponseSubscriptionData ResponseSubscriptionData { get; set; }

        /// <summary>
        /// Acquirer name (for example: "BREND").
        /// </summary>
        string Acquirer { get; }

        /// <summary>
        /// Batch number (Unsigned 8-bit integer).
        /// </summary>
        string BatchNumber { get; }

        /// <summary>
        /// A signature is required.
        /// </summary>
        bool SignatureRequired { get; }
    }
}
