using System;

namespace ECR_API.Message
{
    
    /// <summary>
    /// Transaction kind the register asks the terminal to run. Values are sparse and grouped in
    /// tens (voids at 10 to 13, loyalty and card services from 50, vouchers and games from 60,
    /// reversal at 90), so unlisted numbers between them are not valid requests. Because the
    /// underlying type is UInt16, a value read from the wire converts without error even when no
    /// member matches.
    /// </summary>
    public enum TransactionTypeField : UInt16
    {
        /// <summary>
        /// Sale   
        /// </summary>
        Sale = 1,
        /// <summary>
        /// Pre-Authorisation  
        /// </summary>
        PreAuthorisation = 2,
        /// <summary>
        /// Cash Advance 
        /// </summary>
        CashAdvance = 3,
        /// <summary>
        /// Cash Back 
        /// </summary>
        CashBack = 4,
        /// <summary>
        /// Refund  
        /// </summary>
        Refund = 5,
        /// <summary>
         /// Mail/Telephone Order 
        /// </summary>
        MailTelephoneOrder = 6,
        /// <summary>
        /// Off-Line Cash Advance 
        /// </summary>
        OffLineCashAdvance = 7,
        /// <summary>
        /// Void previous Transaction  
        /// </summary>
        VoidPreviousTransaction = 10,
        /// <summary>
        /// Partial void of sale request
        /// </summary>
        PartialVoid = 12,
        /// <summary>
        /// Ticket duplicate  
        /// </summary>
        TicketDuplicate = 13,
        /// <summary>
        /// Instalment  
        /// </summary>
        Instalment = 20,
        /// <summary>
        /// Pre-authorisation Completion  
        /// </summary>
        PreAuthorisationCompletion = 21,
        /// <summary>
         /// Card Top-up  
        /// </summary>
        TopUp = 22,
        /// <summary>
        /// Card top-up cancellation
        /// </summary>
        TopUpVoucherCacellation = 23,
        /// <summary>
        /// Referral completion 
        /// </summary>
        ReferalCompletion = 30,
        /// <summary>
        /// Retrieve Transaction Data  
        /// </summary>
        RetrieveTransactionData = 40,
        /// <summary>
        /// Balance Inquiry  
        /// </summary>
        BalanceInquiry = 50,
        /// <summary>
        /// Card activation 
        /// </summary>
        Activation = 51,
        /// <summary>
        /// Card replenishment 
        /// </summary>
        Replenishment = 52,
        /// <summary>
        /// Partial loyalty card points redemption 
        /// </summary>
        Redemption = 53,
        /// <summary>
        /// Redemption of all points on the card let 
        /// </summary>
        FullRedemption = 54,
        /// <summary>
        /// Settlement obligation
        /// </summary>
        SettlementObligation = 55,
        /// <summary>
        /// Card issuing
        /// </summary>
        CardIssuing = 56,
        /// <summary>
        /// Query
        /// </summary>
        VoucherQuery = 60,
        /// <summary>
        /// Redeem 
        /// </summary>
        VoucherRedeem = 61,
        /// <summary>
        /// Full Redemption 
        /// </summary>
        VoucherFullRedemption = 62,
        /// <summary>
        /// Mobile payment 
        /// </summary>
        MobilePayment = 63,
        /// <summary>
        /// HL – Game payout 
        /// </summary>
        HLGamePayout = 64,
        /// <summary>
        ///  HL – Game Request 
        /// </summary>
        HLGameQuery = 65,
        /// <summary>
        /// HL – My Game Get templates
        /// </summary>
        HLMyGameGetTemplates = 66,
        /// <summary>
        /// HL – My Game Play
        /// </summary>
        HLMyGamePlay = 67,
        /// <summary>
        /// Loyalty card points collection 
        /// </summary>
        LoyaltyPointsCollection = 68,
        /// <summary>
        /// Loyalty card points redemption 
        /// </summary>
        LoyaltyPointsRedemption = 69,
        /// <summary>
        /// Cryptocurrency sale 
        /// </summary>
        CryptocurrencySale = 70,
        /// <summary>
        /// Instant payment 
        /// </summary>
        InstantPayment = 71,
        /// <summary>
        /// Transaction reversal 
        /// </summary>
        Reversal = 90,
        /// <summary>
        /// Names the register's authorization command uses for the types above.
        /// </summary>
        Authorization = Sale,
        Void = VoidPreviousTransaction,
        Installment = Instalment,
        LoyaltyAccumulation = Replenishment,
        LoyaltyObtent = Activation,
        PaymentWithIntercarConsultationParameter = RetrieveTransactionData,
    }
}
