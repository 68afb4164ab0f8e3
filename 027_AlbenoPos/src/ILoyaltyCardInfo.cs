/*
 * Exposes a loyalty card's type and its card id string.
 */
using System;

namespace Albeno.Pos
{
    internal interface ILoyaltyCardInfo
    {
        Hosts.LoyaltyCardType LoyaltyCardType { get; }
        String CardId { get; }
    }
}
