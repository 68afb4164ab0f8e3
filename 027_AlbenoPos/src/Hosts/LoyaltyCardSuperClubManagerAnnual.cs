/*
 * Picks the discount for the annual loyalty model from the card response's account balances. Among
 * payment accounts with type id 3 it takes the one with the earliest ValidTo, breaking ties by the
 * lowest AccountId. It returns that account's percentage with code 0 and empty text. A null
 * response or any failure yields a zero discount.
 */
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.LoyaltyWeb;
using IxdaTia;

namespace Albeno.Pos.Hosts
{
    internal class LoyaltyCardSuperClubManagerAnnual : ILoyaltyCardSuperClubManager
    {
        private readonly ILoyaltyCardInfoResponse cardResponce;

        internal LoyaltyCardSuperClubManagerAnnual(ILoyaltyCardInfoResponse cardResponce)
        {
            this.cardResponce = cardResponce;
        }

        public LoyaltyCardClubSifraBenefitPopust GetLoyaltyCardClubSortedByPercentage()
        {
            if (cardResponce == null)
            {
                return new LoyaltyCardClubSifraBenefitPopust(0, string.Empty, 0);
            }

            LoyaltyCardClubSifraBenefitPopust result = null;
            IList<PaymentAccountDiscount> paymentAccounts = new List<PaymentAccountDiscount>();
            try
            {
                // Any null along the response chain throws and is caught below, which gives a zero
                // discount.
                foreach (var item in cardResponce.AccountSummary.balance.accountBalanceItems)
                {
                    if (item.paymentAccount.paymentAccountType.paymentAccountTypeId == 3)
                        paymentAccounts.Add(
                        new PaymentAccountDiscount
                        {
                            AccountId = item.paymentAccount.paymentAccountId,
                            ValidTo = item.paymentAccount.redeemValidTo,
                            DiscountPercentage = (decimal)item.paymentAccount.discountPercentage
                        });
                }

                // First throws on an empty list, and the catch turns that into a zero discount.
                // Example: two accounts sharing the earliest ValidTo with ids 9 and 5 give account
                // 5's percentage.
                var paymentAccount =
                    paymentAccounts.OrderBy(x => x.ValidTo).ThenBy(x => x.AccountId).First();

                if (paymentAccount != null)
                {
                    result = new LoyaltyCardClubSifraBenefitPopust(0, string.Empty, paymentAccount.DiscountPercentage);
                }

            }

            catch
            {
                return new LoyaltyCardClubSifraBenefitPopust(0, string.Empty, 0);
            }

            return result ?? new LoyaltyCardClubSifraBenefitPopust(0, string.Empty, 0);
        }
    }
}
