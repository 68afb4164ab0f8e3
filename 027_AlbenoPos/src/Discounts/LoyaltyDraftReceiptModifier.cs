/*
 * Computes loyalty points earned per payment method when a draft is closed. ModifyDraft first
 * groups the draft's payments by method id and deducts the change handed back. It then picks one
 * method whose protected amount is subtracted before its points are counted, and adds one
 * PaymentMethodLoyaltyInfo per configured method that was paid with. The receipt-level and
 * parameterless hooks do nothing. Work happens only between Activate and Deactivate, since
 * IsActive tests the stored identifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Albeno.Pos.Hosts;
using System.Globalization;
namespace Albeno.Pos.Discounts
{
    internal class LoyaltyDraftReceiptModifier : IReceiptModifier, IModifierActivator
    {
        /// <summary>
        /// Supplies the configured payment methods, each with its point value and protected amount.
        /// </summary>
        private readonly LoyaltyDraftDiscount discount;
        private readonly Hosts.Host host;

        /// <summary>
        /// Non-null only between Activate and Deactivate; IsActive relies on it.
        /// </summary>
        private string identifier;
        private ILoyaltyCardValidator loyaltyCardValidator;
        
        public DiscountType Discount
        {
            get
            {
                return DiscountType.LoyaltyDraft;
            }
        }

        public LoyaltyDraftReceiptModifier(LoyaltyDraftDiscount discount, Host host)
        {
            this.discount = discount;
            this.host = host;
        }

        public void Modify()
        {
        }

        public void Reverse()
        {
        }

        public void ModifyReceipt(BillClosingType billClosing, Receipt receipt)
        {
        }

        public void ReverseReceipt(Receipt receipt)
        {
        }

        public void ModifyDraft(BillClosingType billClosing, Draft draft)
        {
            if (!IsActive)
            {
                return;
            }
            // Payments minus items is the change returned; e.g. 100 paid for items of 87 gives 13
            // to be taken off the payments.
            decimal amount = draft.Payments.Total - draft.Items.Total;
            IList<LoyaltyPaymentApplication> readyForApplication = GetReadyForApplication(draft, amount);
            LoyaltyPaymentMethod methodForAmountProtectionCalculation = GetMethodForAmountProtectionCalculation(draft);
            // When the items total is below the chosen method's protected amount, nothing is
            // added, not even the entry for payment 201; the default method's protected amount is
            // zero, so it never stops the calculation.
            if (draft.Items.Total < methodForAmountProtectionCalculation.ProtectedAmount)
            {
                return;
            }
            foreach (LoyaltyPaymentMethod current in discount.PaymentMethods)
            {
                LoyaltyPaymentApplication application = GetApplication(readyForApplication, current.Code);
                if (application != null)
                {
                    decimal paidAmount = application.Amount;
                    // Reference comparison: only the instance picked above is reduced, so the
                    // default method built when none qualifies never matches here.
                    if (current == methodForAmountProtectionCalculation)
                    {
                        paidAmount -= current.ProtectedAmount;
                        if (paidAmount < decimal.Zero)
                        {
                            paidAmount = decimal.Zero;
                        }
                    }
                    // Whole points only; e.g. paid 95, protected 20 and point value 10 give
                    // floor(75 / 10) = 7.
                    decimal points = Math.Floor(paidAmount / current.PointValue);
                    draft.Loyalty.Add(new PaymentMethodLoyaltyInfo(current.Code, points));
                }
            }
            // A payment with id 201 adds a zero-point entry carrying the buffer of its first tag.
            Payment payment201 = this.Find(draft, "201");
            if (payment201 != null)
            {

                PaymentMethodLoyaltyInfo pminfo = new PaymentMethodLoyaltyInfo("201", 0);
                pminfo.Tag = payment201.Tags[0].Buffer;
                draft.Loyalty.Add(pminfo);
            }
        }

        private LoyaltyPaymentApplication GetApplication(IEnumerable<LoyaltyPaymentApplication> applications, string code)
        {
            foreach (LoyaltyPaymentApplication current in applications)
            {
                if (current.Code == code)
                {
                    return current;
                }
            }
            return null;
        }

        /// <summary>
        /// Narrows the configured methods to those the draft was paid with, then lets the
        /// collection choose among them.
        /// </summary>
        private LoyaltyPaymentMethod GetMethodForAmountProtectionCalculation(Draft draft)
        {
            LoyaltyPaymentMethodCollection loyaltyPaymentMethodCollection = new LoyaltyPaymentMethodCollection();
            foreach (LoyaltyPaymentMethod current in discount.PaymentMethods)
            {
                if (Find(draft, current.Code) != null)
                {
                    loyaltyPaymentMethodCollection.Add(current);
                }
            }
            return loyaltyPaymentMethodCollection.GetMethodForAmountProtectionCalculation();
        }

        private IList<LoyaltyPaymentApplication> GetReadyForApplication(Draft draft, decimal change)
        {
            IList<LoyaltyPaymentApplication> paymentApplications = GetPaymentApplications(draft);
            SubtractChange(paymentApplications, change);
            return paymentApplications;
        }

        /// <summary>
        /// Merges payments sharing an id into one application and records, per id, how much change
        /// that method may give back.
        /// </summary>
        private IList<LoyaltyPaymentApplication> GetPaymentApplications(Draft draft)
        {
            IDictionary<string, LoyaltyPaymentApplication> dictionary = new Dictionary<string, LoyaltyPaymentApplication>();
            foreach (Payment current in draft.Payments)
            {
                string code = current.Id.ToString(CultureInfo.InvariantCulture);
                if (dictionary.ContainsKey(code))
                {
                    dictionary[code].Amount += current.Total;
                }
                else
                {
                    decimal maximalChange;
                    try
                    {
                        // The change limit comes from the host's payment method setup; any
                        // exception in this lookup leaves a limit of zero.
                        maximalChange = host.User.Point.Sector.PaymentMethods[current.Id].Back;
                    }
                    catch
                    {
                        maximalChange = 0m;
                    }
                    dictionary.Add(code, new LoyaltyPaymentApplication(code, current.Total, maximalChange));
                }
            }
            List<LoyaltyPaymentApplication> list = new List<LoyaltyPaymentApplication>();
            list.AddRange(dictionary.Values);
            return list;
        }

        /// <summary>
        /// Spreads the change over applications from the last one back: the method with code 1
        /// absorbs all remaining change, others at most their limit. E.g. change 13 over a list of
        /// code 1 followed by an entry limited to 5 takes 5 from the last entry and 8 from code 1.
        /// Any change left after the first entry is not assigned.
        /// </summary>
        private void SubtractChange(IList<LoyaltyPaymentApplication> applications, decimal change)
        {
            for (int i = applications.Count - 1; i >= 0; i--)
            {
                LoyaltyPaymentApplication loyaltyPaymentApplication = applications[i];
                decimal changeTaken;
                if (loyaltyPaymentApplication.Code == "1")
                {
                    changeTaken = change;
                }
                else
                {
                    changeTaken = Math.Min(change, loyaltyPaymentApplication.MaximalChange);
                }
                loyaltyPaymentApplication.Amount -= changeTaken;
                change -= changeTaken;
            }
        }

        /// <summary>
        /// Returns the first payment whose invariant-culture id string equals the code, or null.
        /// </summary>
        private Payment Find(Draft draft, string code)
        {
            foreach (Payment current in draft.Payments)
            {
                if (current.Id.ToString(CultureInfo.InvariantCulture) == code)
                {
                    return current;
                }
            }
            return null;
        }

        /// <summary>
        /// Storing the identifier switches the modifier on.
        /// </summary>
        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            this.identifier = identifier;
            this.loyaltyCardValidator = loyaltyCardValidator;
        }

        public void Deactivate()
        {
            identifier = null;
            loyaltyCardValidator = null;
        }

        public bool IsActive
        {
            get
            {
                return identifier != null;
            }
        }
    }
}
