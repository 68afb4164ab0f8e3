using System;

namespace Albeno.Pos.LoyaltyWeb
{
    /// <remarks>
    /// LoyaltyCardInfoStatuses
    /// (in loyaltyWeb) -1 anulirana, 0 - neaktivna, 1 - aktivna, 2 - zablokirana 
    /// </remarks>
    public enum LoyaltyCardInfoStatusType
    { 
        /// <summary>
        /// Values are the loyalty service codes, so they must not be renumbered.
        /// </summary>
        Void = -1, 
        Inactive = 0, 
        Active = 1,
        Blocked = 2
    }
}
