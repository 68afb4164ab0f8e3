/*
 * Lays out the annual-model info slip the factory chooses for an eur currency code. The
 * constructor wraps the card response in a PaymentAccountCardInfoManager. Print asks the manager
 * for a regular and a special balance by date and for a single account summary balance. Each
 * balance result has a Left and a Right entry, each printed as a separate amount and expiry pair
 * when non-null, under fixed EUR labels. The partner block instead uses the currency passed in.
 */
using System.Collections.Specialized;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Formats;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;

namespace Albeno.Pos.ProfitApp
{
    public class SuperCardInfoFormatPrintMneAnnual : IStringCollectionFormatPrint
    {
        readonly int papertWidth;
        readonly string currency;
        readonly string cardNumber;
        readonly IFormatLiner formatLiner;

        /// <summary>
        /// Serves every balance query Print makes; the raw response is not kept on this class.
        /// </summary>
        readonly IPaymentAccountCardInfoManager manager;

        internal SuperCardInfoFormatPrintMneAnnual(int papertWidth, ILoyaltyCardInfoResponse cardResponce, string currency, string cardNumber, IFormatLiner formatLiner)
        {
            this.papertWidth = papertWidth;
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

            // The regular query passes a PaymentAccountCardInfoConditionMulty, while the special
            // one below uses PaymentAccountCardInfoCondition with a byte cast; both return a
            // result with Left and Right.
            PaymentAccountCardInfoAnnual regular = manager.GetBalanceByDate(new PaymentAccountCardInfoConditionMulty(PaymentAccountConditionParameter.RegularAccount));
            if (regular.Left != null)
            {
                records.Add(formatLiner.FormatLine("Bonus cashback (EUR)", regular.Left.Amount.ToString("N2", Digits.LocalFull)));
                records.Add(formatLiner.FormatLine("Iskoristiti do:", regular.Left.ValidTo.ToShortDateString()));
                // A blank full-width line separates the Left pair from a Right pair that may
                // follow.
                records.Add(new string(' ', papertWidth));
            }
            if (regular.Right != null)
            {
                records.Add(formatLiner.FormatLine("Bonus cashback (EUR)", regular.Right.Amount.ToString("N2", Digits.LocalFull)));
                records.Add(formatLiner.FormatLine("Iskoristiti do:", regular.Right.ValidTo.ToShortDateString()));
            }
            // The closing rule is added once, only if at least one of the two pairs printed; with
            // neither, the group leaves no lines.
            if (regular.Left != null || regular.Right != null)
            {
                records.Add(new string('=', papertWidth));
            }

            PaymentAccountCardInfoAnnual super = manager.GetBalanceByDate(new PaymentAccountCardInfoCondition((byte)PaymentAccountConditionParameter.SpecialAccount));
            if (super.Left != null)
            {
                records.Add(formatLiner.FormatLine("Super cashback (EUR)", super.Left.Amount.ToString("N2", Digits.LocalFull)));
                records.Add(formatLiner.FormatLine("Iskoristiti do:", super.Left.ValidTo.ToShortDateString()));
                records.Add(new string(' ', papertWidth));
            }
            if (super.Right != null)
            {
                records.Add(formatLiner.FormatLine("Super cashback (EUR)", super.Right.Amount.ToString("N2", Digits.LocalFull)));
                records.Add(formatLiner.FormatLine("Iskoristiti do:", super.Right.ValidTo.ToShortDateString()));
            }
            if (super.Left != null || super.Right != null)
            {
                records.Add(new string('=', papertWidth));
            }

            PaymentAccountSuperCard card = manager.GetAccountSummaryBalanceSingle();
            if (card != null)
            {
                // The partner block is skipped for a null summary and for a zero or negative
                // amount, e.g. an amount of 0.00 prints nothing.
                if (card.Amount > 0)
                {
                    records.Add(formatLiner.FormatLine(string.Format("Klub partnera ({0})", currency), card.Amount.ToString("N2", Digits.LocalFull)));
                    records.Add(formatLiner.FormatLine("Iskoristiti do:", card.ValidTo.ToShortDateString()));
                    records.Add(new string('=', papertWidth));
                }
            }

            return records;
        }
        #endregion
    }
}
