namespace Albeno.Pos.Discounts {
    /// <summary>
    /// Values are explicit, with gaps and out of order; Coupon is 23 but listed third. A member
    /// added after StartLife without a value would become 126. RegularDiscount and RegularItemDiscount
    /// name the regular (loyalty) origin 11, NonDiscountable the online-price origin 99 (Basket).
    /// </summary>
    public enum DiscountType {

        Null = 0,
        MixMatch = 1,
        Coupon = 23,
        CouponsTradeItemsGroup = 3,
        CouponsSingleTradeItem = 4,
        CouponsDraft = 5,
        LoyaltyDraft = 6,
        LoyaltySingleTradeItem = 7,
        LoyaltyDiscount = 11,
        RegularDiscount = 11,
        RegularItemDiscount = 11,
        BillDiscount = 12,
        ConditionedDiscount = 14,
        ConditionedDiscountByGroups = 15,
        BarcodeBill = 21,
        BarcodeTradeItem = 22,
        AlmostExpiredDiscount = 25,
        AlmostExpiredDiscountScalable = 27,
        ForcedDiscount = 26,
        BarcodeTradeItemChoice = 30,
        BarcodeTradeItemFinalPrice = 32,
        PromoMessageOnScreen = 33,
        DiscountBestBeforeScalesItem = 36,
        DiscountBestBeforeScalesItemScalable = 37,
        BarcodeTradeItemQuantity = 41,
        TradeItemQuantityDiscount = 42,
        WposDicountOnFiscal = 55,
        SuperCardBonusRedemption = 59,
        SuperCardRedemption = 60,

        OnlineDocument = 99,
        NonDiscountable = 99,
        StartLife = 125
    }
}
