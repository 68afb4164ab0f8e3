/*
 * Holds the results of a loyalty payment redemption as values that are set only in constructors
 * and read through getters. DraftLoyaltyPayment carries the redeemed amounts, request code,
 * transaction id, validity and balance. LoyaltySuperCardPayment adds an error result and fixes
 * Amount at zero with an all-zero payment info. LoyaltySuperCardPaymentInfo carries the receipt
 * and redemption amounts.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    class DraftLoyaltyPayment
    {
        /// <summary>
        /// The zero and empty initialisers on this and the other fields are overwritten by the only
        /// constructor, so they never show through.
        /// </summary>
        private decimal amountbonuspaymentredeemed = 0;        
        /// <summary>
        /// Stores every argument as given, with no checks; ValidToDate stays the string passed in
        /// and is not parsed.
        /// </summary>
        internal DraftLoyaltyPayment(decimal amountPaymentRedeemed, decimal amount, string paymentRequestCode, long transactionId, string validToDate, decimal balance, LoyaltySuperCardPaymentInfo loyaltySuperCardPaymentInfo, decimal amountbonuspaymentredeemed)
        {
            this.amountpaymentredeemed = amountPaymentRedeemed;
            this.amount = amount;
            this.paymentrequestcode = paymentRequestCode;
            this.idtransaction = transactionId;
            this.validtodate = validToDate;
            this.balance = balance;
            this.loyaltySuperCardPaymentInfo = loyaltySuperCardPaymentInfo;
            this.amountbonuspaymentredeemed = amountbonuspaymentredeemed;
        }

        public decimal AmountBonusPaymentRedeemed
        {
            get
            {
                return this.amountbonuspaymentredeemed;
            }
        }

        private decimal amountpaymentredeemed = 0;
        public decimal AmountPaymentRedeemed
        {
            get
            {
                return this.amountpaymentredeemed;
            }
        }

        private decimal amount = 0;
        public decimal Amount
        {
            get
            {
                return this.amount;
            }
        }

        private string paymentrequestcode=string.Empty;
        public string PaymentRequestCode
        {
            get
            {
                return this.paymentrequestcode;
            }
        }

        private long idtransaction = 0;
        public long IdTransaction
        {
            get
            {
                return this.idtransaction;
            }
        }

        private string validtodate=string.Empty;
        public string ValidToDate
        {
            get
            {
                return this.validtodate;
            }
        }

        private decimal balance = 0;
        public decimal Balance
        {
            get
            {
                return this.balance;
            }
        }

        private LoyaltySuperCardPaymentInfo loyaltySuperCardPaymentInfo;
        public LoyaltySuperCardPaymentInfo LoyaltySuperCardPaymentInfo
        {
            get
            {
                return this.loyaltySuperCardPaymentInfo;
            }
        }
    }

    /// <summary>
    /// Adds a validation error to a draft payment. Both constructors chain to the first one, which
    /// always passes 0 as Amount and a new zero-filled LoyaltySuperCardPaymentInfo to the base.
    /// </summary>
    class LoyaltySuperCardPayment : DraftLoyaltyPayment
    {
        /// <summary>
        /// This default is always replaced by the constructor argument, so ERROR returns whatever
        /// the caller passed, null included.
        /// </summary>
        private ErrorsValidation error = new ErrorsValidation(string.Empty, false);

        internal LoyaltySuperCardPayment(decimal amountPaymentRedeemed, string paymentRequestCode, ErrorsValidation errorvalidation, string validToDate, decimal balance, long transactionId, decimal amountbonuspaymentredeemed)            
            :
            base(amountPaymentRedeemed, 0, paymentRequestCode, transactionId, validToDate, balance, new LoyaltySuperCardPaymentInfo(), amountbonuspaymentredeemed)
        {
            this.error = errorvalidation;
        }

        /// <summary>
        /// For results without a transaction: ValidToDate becomes empty, and Balance and
        /// IdTransaction become 0.
        /// </summary>
        internal LoyaltySuperCardPayment(decimal amountPaymentRedeemed, string paymentRequestCode, ErrorsValidation errorvalidation, decimal amountbonuspaymentredeemed)
            :
            this(amountPaymentRedeemed, paymentRequestCode, errorvalidation, string.Empty, 0, 0, amountbonuspaymentredeemed)
        {
        }

        public ErrorsValidation ERROR
        {
            get { return this.error; }
        }
    }

    /// <summary>
    /// The amounts are fixed at construction. The parameterless constructor gives all four as 0,
    /// which is what LoyaltySuperCardPayment uses.
    /// </summary>
    class LoyaltySuperCardPaymentInfo
    {
        #region construct
    
        internal LoyaltySuperCardPaymentInfo()
        {
            redemptionallowedamount = 0;
            receiptamount = 0;
            redemtionamount = 0;
            discountRedemptionRoundDifferenceTotal = 0;
        }

        /// <summary>
        /// Takes the four amounts in the same order as the properties; nothing checks their signs
        /// or ranges.
        /// </summary>
        internal LoyaltySuperCardPaymentInfo(
            decimal redemptionallowedamount, 
            decimal receiptamount, 
            decimal redemtionamount,
            decimal discountRedemptionRoundDifferenceTotal)
        {
            this.redemptionallowedamount = redemptionallowedamount;
            this.receiptamount = receiptamount;
            this.redemtionamount = redemtionamount;
            this.discountRedemptionRoundDifferenceTotal = discountRedemptionRoundDifferenceTotal;
        }
        #endregion

        #region properties
        private decimal redemptionallowedamount = 0;
        public decimal RedemptionAllowedAmount
        {
            get
            {
                return this.redemptionallowedamount;
            }
        }

        private decimal receiptamount = 0;
        public decimal ReceiptAmount
        {
            get
            {
                return this.receiptamount;
            }
        }

        private decimal redemtionamount = 0;
        public decimal RedemtionAmount
        {
            get
            {
                return this.redemtionamount;
            }
        }

        private decimal discountRedemptionRoundDifferenceTotal = 0;
        public decimal DiscountRedemptionRoundDifferenceTotal
        {
            get
            {
                return this.discountRedemptionRoundDifferenceTotal;
            }
        }
        
        #endregion

        #region ReceiptAmountBeforeRedemption
        /// <summary>
        /// Adds the rounding difference back onto the receipt amount. For example, ReceiptAmount
        /// 99.97 with DiscountRedemptionRoundDifferenceTotal 0.03 gives 100.00, and a negative
        /// difference lowers the result.
        /// </summary>
        public decimal ReceiptAmountBeforeRedemption
        {
            get
            {
                return this.receiptamount + this.discountRedemptionRoundDifferenceTotal;
            }
        }
        #endregion

    }
}
