/*
 * Reads the payment account balance items of a loyalty card response and reduces them to
 * PaymentAccountSuperCard values, each holding an amount, a redeem-by date and a discount
 * percentage. PaymentAccountCardInfoManager keeps the response it is built with, and each method
 * walks AccountSummary.balance.accountBalanceItems without changing it, so the methods can be
 * called in any order. GetAccountSummaryBalanceSingle takes the first item of account type 3.
 * CheckGetAccountSummaryBalanceSingle counts the items of a given type and returns an Errors when
 * there is more than one. GetBalanceByDate groups the items a condition allows into at most two
 * buckets by redeem date.
 */
using System;

using Albeno.Pos.SCO;
using Albeno.Pos.LoyaltyWeb;

namespace Albeno.Pos.ProfitApp
{
    /// <summary>
    /// Balance of one payment account, or of several accounts summed when their redeem dates match;
    /// DiscountPercentage comes from the first item that opened it.
    /// </summary>
    internal class PaymentAccountSuperCard
    {
        internal decimal Amount { get; set; }
        internal DateTime ValidTo { get; set; }
        internal decimal DiscountPercentage { get; set; }
    }

    /// <summary>
    /// Two balances from GetBalanceByDate. When both are set, Right has the later ValidTo. When
    /// only one date bucket exists, it goes in Right and Left stays null.
    /// </summary>
    internal class PaymentAccountCardInfoAnnual
    {
        // Sredstva koja su pri izobru banera: Cashback
        internal PaymentAccountSuperCard Left{ get; set; }
        
        // Sredstva Super Cashback
        internal PaymentAccountSuperCard Right { get; set; }
    }

   

    internal class PaymentAccountCardInfoManager : IPaymentAccountCardInfoManager
    {
        /// <summary>
        /// Response read by every method; it is only assigned in the constructor.
        /// </summary>
        private readonly ILoyaltyCardInfoResponse cardResponce;

        internal PaymentAccountCardInfoManager(ILoyaltyCardInfoResponse cardResponce)
        {
            this.cardResponce = cardResponce;
        }

        /// <summary>
        /// Returns a copy of the first balance item whose account type id is 3. If nothing matches,
        /// the result is a new object with zero amount, zero discount and a default ValidTo. If
        /// reading the response throws, the exception is logged and whatever result holds at that
        /// moment is returned.
        /// </summary>
        public PaymentAccountSuperCard GetAccountSummaryBalanceSingle()
        {
            PaymentAccountSuperCard result=new PaymentAccountSuperCard();
            try
            {
                foreach (var item in this.cardResponce.AccountSummary.balance.accountBalanceItems)
                {
                    if (item.paymentAccount.paymentAccountType.paymentAccountTypeId == 3)
                    {
                        result = new PaymentAccountSuperCard();
                        result.ValidTo = item.paymentAccount.redeemValidTo;
                        result.DiscountPercentage =(decimal) item.paymentAccount.discountPercentage;
                        result.Amount = item.amount;
                        // The break keeps the first match, so any later items of type 3 are
                        // ignored here; CheckGetAccountSummaryBalanceSingle is what detects that
                        // case.
                        break;
                    }
                }
                OnLogger.OnInfoLog(result == null ? "Result on PaymentAccountCardInfoManager (GetAccountSummaryBalanceSum) is null" : string.Format("Result on PaymentAccountCardInfoManager (GetAccountSummaryBalanceSum) >> ValidTo: {0}, DiscountPercentage: {1}, Amount: {2}",result.ValidTo, result.DiscountPercentage,result.Amount));
            }
            catch (Exception e)
            {
                OnLogger.OnErrorLog ("Error on PaymentAccountCardInfoManager (GetAccountSummaryBalanceSum) >>", e);
            }
            return result;
        }

        /// <summary>
        /// Counts the balance items of the given account type. Zero or one match returns null; two
        /// or more return an Errors carrying the customer message. For example, items of types 3, 5
        /// and 3 checked with 3 give a count of 2, which produces the warning log and the error. A
        /// missing summary, balance or item list throws inside the try and yields the same Errors.
        /// </summary>
        public Errors CheckGetAccountSummaryBalanceSingle(int accountTypeId)
        {
            int count = 0;
            try
            {
                foreach (var item in this.cardResponce.AccountSummary.balance.accountBalanceItems)
                {
                    if (item.paymentAccount.paymentAccountType.paymentAccountTypeId == accountTypeId)
                    {
                        count++;
                    }
                }
            }
            catch (Exception e)
            {
                OnLogger.OnErrorLog("Error on PaymentAccountCardInfoManager (GetAccountSummaryBalanceSum) >>", e);
                return new Errors("Za korištenje sredstava za ostvarivanje popusta obrate se call centru Super kartice");
            }

            if (count > 1)
            {
                OnLogger.OnWarnLog("Counter on PaymentAccountCardInfoManager (CheckGetAccountSummaryBalanceSingle) equals = " + count);
            }
            // Callers take null to mean the check passed.
            return count <= 1 ? null : new Errors("Za korištenje sredstava za ostvarivanje popusta obrate se call centru Super kartice");
        }

        /// <summary>
        /// Buckets the items the condition allows by redeemValidTo. The first allowed item opens
        /// Left, and later items with the same date add to it. The first item with a different date
        /// opens Right, and items with Right's date add to Right. Items with a third distinct date
        /// are not counted. Example: allowed items 10, 5 and 7 due on dates A, B and A give Left 17
        /// at A and Right 5 at B.
        /// </summary>
        public PaymentAccountCardInfoAnnual GetBalanceByDate(IPaymentAccountCardInfoCondition condition)
        {
            PaymentAccountCardInfoAnnual result = new PaymentAccountCardInfoAnnual();
            PaymentAccountSuperCard paymentAccountCardInfoLeft = null;
            PaymentAccountSuperCard paymentAccountSuperCardRigth = null;

            // A missing account summary, balance section or item list is checked
            // before the try block.
            if (this.cardResponce.AccountSummary == null || this.cardResponce.AccountSummary.balance == null || this.cardResponce.AccountSummary.balance.accountBalanceItems == null)
            {
                
                // Returning the empty pair leaves both sides null, which callers treat as no
                // balance.
                OnLogger.OnInfoLog("cardResponce.AccountSummary.balance.accountBalanceItems is null");
                return result;
            }
            try
            {
                OnLogger.OnInfoLog("Begin iterate accounts ==> PaymentAccountCardInfoManager (GetBalanceByDate), accountTypeId = " + condition.Info());
                foreach (var item in this.cardResponce.AccountSummary.balance.accountBalanceItems)
                {
                    if (condition.Allow(item.paymentAccount.paymentAccountType.paymentAccountTypeId))
                    {
                        if (paymentAccountCardInfoLeft == null)
                        {
                            paymentAccountCardInfoLeft = new PaymentAccountSuperCard();
                            paymentAccountCardInfoLeft.Amount = item.amount;
                            paymentAccountCardInfoLeft.ValidTo = item.paymentAccount.redeemValidTo;
                            paymentAccountCardInfoLeft.DiscountPercentage = (decimal)item.paymentAccount.discountPercentage;
                            OnLogger.OnInfoLog(string.Format("Result on PaymentAccountCardInfoManager (GetBalanceByDate) paymentAccountSuperCardFirst >> ValidTo: {0}, DiscountPercentage: {1}, Amount: {2}", paymentAccountCardInfoLeft.ValidTo, paymentAccountCardInfoLeft.DiscountPercentage, paymentAccountCardInfoLeft.Amount));
                        }
                        else if (paymentAccountCardInfoLeft.ValidTo == item.paymentAccount.redeemValidTo)
                        {
                            paymentAccountCardInfoLeft.Amount += item.amount;
                        }
                        else if (paymentAccountSuperCardRigth == null)
                        {
                            paymentAccountSuperCardRigth = new PaymentAccountSuperCard();
                            paymentAccountSuperCardRigth.Amount = item.amount;
                            paymentAccountSuperCardRigth.ValidTo = item.paymentAccount.redeemValidTo;
                            paymentAccountSuperCardRigth.DiscountPercentage = (decimal)item.paymentAccount.discountPercentage;
                            OnLogger.OnInfoLog(string.Format("Result on PaymentAccountCardInfoManager (GetBalanceByDate) paymentAccountSuperCardSecond >> ValidTo: {0}, DiscountPercentage: {1}, Amount: {2}", paymentAccountSuperCardRigth.ValidTo, paymentAccountSuperCardRigth.DiscountPercentage, paymentAccountSuperCardRigth.Amount));

                        }
                        else if (paymentAccountSuperCardRigth.ValidTo == item.paymentAccount.redeemValidTo)
                        {
                            paymentAccountSuperCardRigth.Amount += item.amount;
                        }
                    }
                }
                OnLogger.OnInfoLog("End iterate accounts ==> PaymentAccountCardInfoManager (GetBalanceByDate)");
                // Orders the two buckets so Right always holds the strictly later date. When only
                // one bucket was opened, it moves to Right.
                if (paymentAccountSuperCardRigth != null)
                {
                    if (paymentAccountSuperCardRigth.ValidTo > paymentAccountCardInfoLeft.ValidTo)
                    {
                        result.Right = paymentAccountSuperCardRigth;
                        result.Left = paymentAccountCardInfoLeft;
                    }
                    else
                    {
                        result.Right = paymentAccountCardInfoLeft;
                        result.Left = paymentAccountSuperCardRigth;
                    }
                }
                else if (paymentAccountCardInfoLeft != null)
                    result.Right = paymentAccountCardInfoLeft;
            }
            catch (Exception e)
            {
                // After an exception, result keeps only the sides assigned before it; usually that
                // is none, because the assignments come after the loop.
                OnLogger.OnErrorLog("Error on PaymentAccountCardInfoManager (GetBalanceByDate) >>", e);
            }
            return result;
        }

       
    }
}
