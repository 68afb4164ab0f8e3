/*
 * Lays out the annual-model info slip the factory chooses for any currency code other than eur.
 * Like the Mne layout, it builds a PaymentAccountCardInfoManager over the card response. It
 * queries the manager for regular and special balances by date and for a single summary balance.
 * The Left and Right entry of each result print as amount and expiry pairs. Here each group gets a
 * centred heading carrying the currency, amount lines have an empty label, and the slip always
 * ends with a line of '*'.
 */
using System.Collections.Specialized;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Formats;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;

namespace Albeno.Pos.ProfitApp
{
    public class SuperCardInfoFormatPrintRsAnnual : IStringCollectionFormatPrint
    {
        readonly int papertWidth;
        readonly ILoyaltyCardInfoResponse cardResponce;
        readonly string currency;
        readonly string cardNumber;
        readonly IFormatLiner formatLiner;

        readonly IPaymentAccountCardInfoManager manager;

        internal SuperCardInfoFormatPrintRsAnnual(int papertWidth, ILoyaltyCardInfoResponse cardResponce, string currency, string cardNumber, IFormatLiner formatLiner)
        {
            this.papertWidth = papertWidth;
            this.cardResponce = cardResponce;
            this.currency = currency;
            this.cardNumber = cardNumber;
            this.formatLiner = formatLiner;

            manager = new PaymentAccountCardInfoManager(cardResponce);
        }

        #region Print()
        public StringCollection Print()
        {
            StringCollection records = new StringCollection();

            #region Header
            records.Add(formatLiner.Center(string.Format("{0}{1}{2}", new string(' ', 4), " VELSAREN - INFO ", new string(' ', 4))));

            records.Add(formatLiner.Center(string.Format("[{0}]", cardNumber.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight))));
            records.Add(new string('=', papertWidth));
            #endregion

            PaymentAccountCardInfoAnnual regular = manager.GetBalanceByDate(new PaymentAccountCardInfoConditionMulty(PaymentAccountConditionParameter.RegularAccount));
            // The heading prints only if at least one of Left and Right is present, so an empty
            // group adds no lines at all.
            if (regular.Left != null || regular.Right != null)
            {
                records.Add(formatLiner.Center(string.Format("Stanje redovnih bodova ({0})", currency)));
                records.Add(new string('=', papertWidth));
            }
            if (regular.Left != null)
            {
                // An empty label leaves the heading above as the only description of the amount.
                records.Add(formatLiner.FormatLine(string.Empty, regular.Left.Amount.ToString("N2", Digits.LocalFull)));
                records.Add(formatLiner.FormatLine("Iskoristiti do:", regular.Left.ValidTo.ToShortDateString()));
                // The blank line separates the Left pair from a following Right pair.
                records.Add(new string(' ', papertWidth));
            }
            if (regular.Right != null)
            {
                records.Add(formatLiner.FormatLine(string.Empty, regular.Right.Amount.ToString("N2", Digits.LocalFull)));
                records.Add(formatLiner.FormatLine("Iskoristiti do:", regular.Right.ValidTo.ToShortDateString()));
            }
            if (regular.Left != null || regular.Right != null)
            {
                records.Add(new string('=', papertWidth));
            }

            // The special group repeats the regular group's steps but uses
            // PaymentAccountCardInfoCondition with a byte cast instead of the Multy condition.
            PaymentAccountCardInfoAnnual super = manager.GetBalanceByDate(new PaymentAccountCardInfoCondition((byte)PaymentAccountConditionParameter.SpecialAccount));
            if (super.Left != null || super.Right != null)
            {
                records.Add(formatLiner.Center(string.Format("Stanje super bodova ({0})", currency)));
                records.Add(new string('=', papertWidth));
            }
            if (super.Left != null)
            {
                records.Add(formatLiner.FormatLine(string.Empty, super.Left.Amount.ToString("N2", Digits.LocalFull)));
                records.Add(formatLiner.FormatLine("Iskoristiti do:", super.Left.ValidTo.ToShortDateString()));
                records.Add(new string(' ', papertWidth));
            }
            if (super.Right != null)
            {
                records.Add(formatLiner.FormatLine(string.Empty, super.Right.Amount.ToString("N2", Digits.LocalFull)));
                records.Add(formatLiner.FormatLine("Iskoristiti do:", super.Right.ValidTo.ToShortDateString()));
            }
            if (super.Left != null || super.Right != null)
            {
                records.Add(new string('=', papertWidth));
            }

            PaymentAccountSuperCard card = manager.GetAccountSummaryBalanceSingle();
            if (card != null)
            {
                // A zero or negative amount, or a null summary, drops the whole partner block,
                // heading included.
                if (card.Amount > 0)
                {
                    records.Add(formatLiner.Center(string.Format("Klub partnera ({0})", currency)));
                    records.Add(new string('=', papertWidth));
                    // Unlike the groups above, the partner block has no closing '=' rule; the '*'
                    // line below ends it.
                    records.Add(formatLiner.FormatLine(string.Empty, card.Amount.ToString("N2", Digits.LocalFull)));
                    records.Add(formatLiner.FormatLine("Iskoristiti do:", card.ValidTo.ToShortDateString()));
                }
            }

            // The '*' line is added on every call, so even a slip with no balances has the header,
            // one rule and this closing line.
            records.Add(new string('*', papertWidth));
            return records;
        }
        #endregion
    }
}
