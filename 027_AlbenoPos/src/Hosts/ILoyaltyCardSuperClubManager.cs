/*
 * Single getter that returns a LoyaltyCardClubSifraBenefitPopust value.
 */
using System.Windows.Forms;

namespace Albeno.Pos.Hosts;

    internal interface ILoyaltyCardSuperClubManager {
        LoyaltyCardClubSifraBenefitPopust GetLoyaltyCardClubSortedByPercentage();
    }
