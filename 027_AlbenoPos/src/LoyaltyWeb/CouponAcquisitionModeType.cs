namespace Albeno.Pos.LoyaltyWeb
{
    public enum CouponAcquisitionModeType
    {
        /// <summary>
        /// The values combine as flags: BeforeAndAfter equals Before plus After.
        /// </summary>
        None = 0,    // kupac ne moze da dobije kupon 
        Before = 1,  // kupac dobija kupon pre transakcije
        After = 2,   // kupac dobija kupon nakon transakcije
        BeforeAndAfter = 3,    // kupac moze da dobije oba kupona ako ispuni uslove za to.
    }
}
