/*
 * Chooses one discount code from the clubs named in a list of codes. It takes the highest
 * percentage when desc is true and the lowest otherwise. A null or empty code list, or no usable
 * match, gives a placeholder with Id 0, an empty code and 0 percent.
 */
namespace Albeno.Pos.Hosts
{
    using System.Collections.Generic;
    using System.Linq;

    class LoyaltyCardSuperClubManagerDefault : ILoyaltyCardSuperClubManager
    {
        private readonly IList<LoyaltyCardClub> list;
        private readonly string[] skKlub;
        private readonly bool desc;

        internal LoyaltyCardSuperClubManagerDefault(IList<LoyaltyCardClub> list, string[] skKlub, bool desc)
        {
            this.list = list;
            this.skKlub = skKlub;
            this.desc = desc;
        }

        public LoyaltyCardClubSifraBenefitPopust GetLoyaltyCardClubSortedByPercentage()
        {
            if (this.skKlub == null)
            {
                return new LoyaltyCardClubSifraBenefitPopust(0, string.Empty, 0);
            }

            if (this.skKlub.Length == 0)
            {
                return new LoyaltyCardClubSifraBenefitPopust(0, string.Empty, 0);
            }

           IList<LoyaltyCardClubSifraBenefitPopust> resultClub = new List<LoyaltyCardClubSifraBenefitPopust>();

            LoyaltyCardClub c;

            foreach (string sk in this.skKlub)
            {
                try
                {
                    // First throws when no club has this code, and the empty catch then skips the
                    // code. Clubs with an Id of 0 or less are also left out.
                    c = this.list.First(x => x.SifraBenefitPopust.Sifra == sk);

                    if (c != null && c.Id > 0)
                    {
                        resultClub.Add(c.SifraBenefitPopust);
                    }
                }
                catch
                {
                }
            }

            LoyaltyCardClubSifraBenefitPopust result;

            try
            {  
                // Example: code A at 5 and code B at 10; desc picks B, otherwise A. OrderBy is
                // stable, so on a tie the code listed first wins.
                if (this.desc)
                {
                    result = resultClub.OrderByDescending(x => x.DiscountPercentage).First();
                }
                else
                {
                    result = resultClub.OrderBy(x => x.DiscountPercentage).First();
                }

                if (result != null)
                {
                    return result;
                }
            }
            catch
            {
                // An empty resultClub makes First throw, and control lands here.
                return new LoyaltyCardClubSifraBenefitPopust(0, string.Empty, 0);
            }

            return new LoyaltyCardClubSifraBenefitPopust(0, string.Empty, 0);
        }
    }
}
