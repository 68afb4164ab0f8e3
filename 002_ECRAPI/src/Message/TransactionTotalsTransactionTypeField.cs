using System;

namespace ECR_API.Message
{

    /// <summary>
    /// Grouping key for totals. This numbering starts at 0 and is dense up to 45, and it differs
    /// from TransactionTypeField: Sale is 0 here but 1 there, and Refund is 10 here but 5 there.
    /// Values must never be cast between the two enums; map them by name or meaning.
    /// </summary>
    public enum TransactionTotalsTransactionTypeField : UInt16
    {
        /// <summary>
        /// Sale 
        /// </summary>
        Sale = 0,
        /// <summary>
        /// Sale with tip
        /// </summary>
        SaleWithTip = 1,
        /// <summary>
        /// Sale with reference 
        /// </summary>
        SaleWithReference = 2,
        /// <summary>
        /// Installemnts Sale 
        /// </summary>
        InstallemntsSale = 3,
        /// <summary>
        /// Top up – Card transactions 
        /// </summary>
        TopUp_CardTransactions = 4,
        /// <summary>
        /// Sale with cashback
        /// </summary>
        SaleWithCashback = 5,
        /// <summary>
        /// Casshadvance 
        /// </summary>
        CasshAdvance = 6,
        /// <summary>
        /// Preauthorization 
        /// </summary>
        Preauthorization = 7,
        /// <summary>
        /// Preauthorization Completion
        /// </summary>
        PreauthorizationCompletion = 8,
        /// <summary>
        /// Balance inquiry 
        /// </summary>
        BalanceInquiry = 9,
        /// <summary>
        /// Refund – credit
        /// </summary>
        Refund = 10,
        /// <summary>
        /// Cacellation
        /// </summary>
        Cacellation = 11,
        /// <summary>
        /// Sale adjustmnet
        /// </summary>
        SaleAdjustmnet = 12,
        /// <summary>
        /// Refund adjustment
        /// </summary>
        RefundAdjustment = 13,
        /// <summary>
        /// Cash Advance adjustment
        /// </summary>
        CashAdvanceAdjustment = 14,
        /// <summary>
        /// Cash back adjustment
        /// </summary>
        CashBackAdjustment = 15,
        /// <summary>
        /// Offline purchase
        /// </summary>
        OfflinePurchase = 16,
        /// <summary>
        /// Mail order – telephone order
        /// </summary>
        MailOrTelephoneOrder = 17,
        /// <summary>
        /// Quasi cash
        /// </summary>
        QuasiCash = 18,
        /// <summary>
        /// Top up – Cash transactions 
        /// </summary>
        TopUp_Cash = 19,

        /// <summary>
        /// Loyalty – Add points
        /// </summary>
        Loyalty_AddPoints = 20,
        /// <summary>
        ///  Loyalty – Spend points 
        /// </summary>
        Loyalty_SpendPoints = 21,
        /// <summary>
        ///  Loyalty – Balance inquiry 
        /// </summary>
        Loyalty_BalanceInquiry = 22,
        /// <summary>
        /// Loyalty – Cancel add points
        /// </summary>
        Loyalty_CancelAddPoints = 23,
        /// <summary>
        /// INASpecificCancellation
        /// </summary>
        INASpecificCancellation = 24,
        /// <summary>
        /// Activation
        /// </summary>
        CardActivation = 25,
        /// <summary>
        /// Replenishment
        /// </summary>
        Replenishment = 26,
        /// <summary>
        /// VoucherCancellation
        /// </summary>
        VoucherCancellation_ByVoucherCode = 27,
        /// <summary>
        /// DirectTopUpTypeCash 
        /// </summary>
        DirectTopUp_Cash = 28,
        /// <summary>
        /// Query
        /// </summary>
        Voucher_Query = 29,
        /// <summary>
        /// Redeem 
        /// </summary>
        Voucher_Redeem = 30,
        /// <summary>
        /// FullRedemption
        /// </summary>
        Voucher_FullRedemption = 31,
        /// <summary>
        /// Cancellation  
        /// </summary>
        Voucher_Cancellation = 32,
        /// <summary>
        /// GetPurchaseRights
        /// </summary>
        GetPurchaseRights = 33,
        /// <summary>
        /// Redemption  
        /// </summary>
        Redemption = 34,
        /// <summary>
        /// HLGame 
        /// </summary>
        HLGame_Payout = 35,
        /// <summary>
        ///  HLGame
        /// </summary>
        HLGame_Play = 36,
        /// <summary>
        /// Mobile phone payment
        /// </summary>
        MobilePayment = 37,
        /// <summary>
        /// FullRedemption
        /// </summary> 
        FullRedemption = 38,
        /// <summary>
        /// MyGame
        /// </summary>
        HLMyGame_Verify = 39,
        /// <summary>
        ///  MyGame
        /// </summary>
        HLMyGame_Play = 40,
        /// <summary>
        /// Card verification
        /// </summary>
        CardVerification = 41,
        /// <summary>
        /// Void preauthorization
        /// </summary>
        VoidPreauthorization = 42,
        /// <summary>
        /// SettlementPbligation
        /// </summary>
        SettlementPbligation = 43,
        /// <summary>
        /// Ebon Buy Voucher
        /// </summary>
        Ebon_BuyVoucher = 44,
        /// <summary>
        /// PikaCard_Recharge
        /// </summary>
        PikaCard_Recharge = 45,
    }

}
