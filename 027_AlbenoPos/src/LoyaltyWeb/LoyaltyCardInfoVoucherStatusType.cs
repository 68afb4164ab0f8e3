namespace Albeno.Pos.LoyaltyWeb
{
    /// <remarks>
    /// VoucherStatusIds:
    /// (in loyaltyWeb) -1 - sve ostalo, 0 - neaktivan, 1 - aktivan, 2 - iskoristen, 3 - storniran, 4 - ne postoji u bazi, 
    /// </remarks>
    public enum LoyaltyCardInfoVoucherStatusType
    { 
        /// <summary>
        /// Values are the service voucher codes; None covers every status not listed.
        /// </summary>
        None = -1, 
        Inactive = 0, 
        Active = 1,
        Used = 2,
        Cancelled = 3,
        /// <summary>
        /// The voucher is absent from the service database, which differs from Inactive.
        /// </summary>
        Notexists = 4
    }
}
