/*
 * Adds a printed points line to the draft for an identified loyalty customer. ModifyDraft runs
 * only while an identifier set by Activate is held, and Format builds the single fixed-width line
 * placed between two blank lines.
 */
using System.Collections.Specialized;
using System.Globalization;
namespace Albeno.Pos.Discounts
{
    /// <summary>
    /// Stamps the customer identifier on the draft and adds a line with the points earned, except
    /// for SuperCard and GarraNor and when no points were earned.
    /// </summary>
    internal class LoyaltyDraftReceiptReceiptModifier : IReceiptModifier, IModifierActivator
    {
        /// <summary>
        /// Width of the printed points line in characters.
        /// </summary>
        private const int maxLength = 30;
        private readonly string message;

        private string identifier;
        private Hosts.LoyaltyCardType loyaltyCard;
        public DiscountType Discount
        {
            get
            {
                return DiscountType.LoyaltyDraft;
            }
        }

        public LoyaltyDraftReceiptReceiptModifier(string message, Hosts.LoyaltyCardType loyaltyCard)
        {
            this.message = message;
            this.loyaltyCard = loyaltyCard;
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
            // Set before the early returns, so the identifier is stored even when no line is
            // printed.
            draft.Loyalty.CustomerIdentifier = identifier;
            if (draft.Loyalty.Points == 0)
            {
                return;
            }
            if (loyaltyCard == Hosts.LoyaltyCardType.SuperCard)
            {
                return;
            }
            if (loyaltyCard == Hosts.LoyaltyCardType.GarraNor)
            {
                return;
            }
            StringCollection stringCollection = new StringCollection();
            stringCollection.Add(string.Empty);
            stringCollection.Add(Format(draft.Loyalty.Points));
            stringCollection.Add(string.Empty);
            draft.Documents.Add(stringCollection);
        }

        /// <summary>
        /// Builds a line exactly 30 wide: message, ': ', then the points right-aligned. E.g. a
        /// 6-character message and 125 points pads 125 to 22, giving 6 + 2 + 22 = 30.
        /// </summary>
        private string Format(int points)
        {
            int maxMessageLength = maxLength - points.ToString(CultureInfo.InvariantCulture).Length - 2;
            // A message that is too long is cut so the digits still fit; e.g. 125 points allow at
            // most 25 message characters.
            if (message.Length > maxMessageLength)
            {
                return string.Format("{0}: {1}", message.Substring(0, maxMessageLength), points);
            }
            return string.Format("{0}: {1}", message, points.ToString(CultureInfo.InvariantCulture).PadLeft(maxLength - message.Length - 2, ' '));
        }
        /// <summary>
        /// Only the identifier is kept; the validator argument is not stored.
        /// </summary>
        public void Activate(string identifier, ILoyaltyCardValidator loyaltyCardValidator)
        {
            this.identifier = identifier;
        }

        public void Deactivate()
        {
            identifier = null;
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
