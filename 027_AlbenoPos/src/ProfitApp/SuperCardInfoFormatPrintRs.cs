/*
 * Builds the lines of a printed card info slip as a StringCollection sized to the paper width. The
 * lines are a centred title with the masked card number, the current accounting period dates,
 * points collected and the threshold, the savings amounts, and the previous period's balance with
 * its use-by date. Print reads each value from the response held since construction and first
 * turns it into a string. It then adds a value's line only when that string is non-empty, so a
 * missing response section drops lines instead of failing. Centring and label/value alignment are
 * left to the IFormatLiner passed in.
 */
using System;
using System.Collections.Specialized;

using Albeno.Pos.ApiComponent;
using Albeno.Pos.Formats;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;

using DateTime = System.DateTime;

namespace Albeno.Pos.ProfitApp
{
    public class SuperCardInfoFormatPrintRs : IStringCollectionFormatPrint
    {
        /// <summary>
        /// Characters per printed line; separator rows are this many '=', '-', '*' or space
        /// characters.
        /// </summary>
        private readonly int papertWidth;
        private readonly ILoyaltyCardInfoResponse cardResponce;
        private readonly string currency;
        private readonly string cardNumber;
        private readonly IFormatLiner formatLiner;

        internal SuperCardInfoFormatPrintRs(int papertWidth, ILoyaltyCardInfoResponse cardResponce, string currency, string cardNumber, IFormatLiner formatLiner)
        {
            this.papertWidth = papertWidth;
            this.cardResponce = cardResponce;
            this.currency = currency;
            this.cardNumber = cardNumber;
            this.formatLiner = formatLiner;
        }

        public System.Collections.Specialized.StringCollection Print()
        {
            StringCollection result = new StringCollection();

            result.Add(formatLiner.Center(string.Format("{0}{1}{2}", new string(' ', 4), " VELSAREN - INFO ", new string(' ', 4))));
            // The card number keeps its last four characters visible and masks the rest with '*'.
            result.Add(formatLiner.Center ($"[{cardNumber.GetMaskedNumber (4, '*', Converter.GetMaskedNumerType.VisibeFromRight)}]"));
            result.Add(new string('=', papertWidth));


            result.Add(formatLiner.Center("TEKUĆI OBRAČUNSKI PERIOD"));
            result.Add(new string('-', papertWidth));

            string result1 = string.Empty;
            string result2 = string.Empty;

            if (this.cardResponce.AccountPeriod != null)
            {
                // Each period date is printed only when Converter.Convert2Datum applied to its
                // short-date text yields a year above 2000; otherwise '-' is printed in its place.
                result1 =
                    formatLiner.FormatLine("Datum početka: ",
                    Converter.Convert2Datum((this.cardResponce.AccountPeriod.validFrom).ToShortDateString()).Year > 2000 ?
                    (this.cardResponce.AccountPeriod.validFrom).ToShortDateString() : "-");
                result2 =
                    formatLiner.FormatLine("Datum završetka: ",
                    Converter.Convert2Datum((this.cardResponce.AccountPeriod.validTo).ToShortDateString()).Year > 2000 ?
                    (this.cardResponce.AccountPeriod.validTo).ToShortDateString() : "-");
            }

            // Both strings stay empty when AccountPeriod is null, so the period section keeps its
            // heading but has no date lines.
            if (result1 != string.Empty)
                result.Add(result1);
            if (result2 != string.Empty)
                result.Add(result2);

            string profitAppDiscountAmount = string.Empty;
            string offerSavings = string.Empty;

            string numberOfCollectedPoint = string.Empty;
            string thresholdPoint = string.Empty;
            string balanceAmount = string.Empty;
            string balanceValidTo = string.Empty;
            string discountAmount = string.Empty;

            if (this.cardResponce.AccountSummary != null)
            {
                if (this.cardResponce.AccountSummary.analytics != null)
                {
                    // Savings use Digits.LocalFull and points use Digits.Local, both with format
                    // N0, so no decimal places are printed.
                    profitAppDiscountAmount = this.cardResponce.AccountSummary.analytics.loyaltyPriceSavings.ToString("N0", Digits.LocalFull);
                    offerSavings = this.cardResponce.AccountSummary.analytics.offerSavings.ToString("N0", Digits.LocalFull);
                }
                if (this.cardResponce.AccountSummary.points != null)
                {

                    // The points shown are collected minus redeemed. For example, 1500 collected
                    // and 300 redeemed print as 1200 with the provider's group separator.
                    numberOfCollectedPoint = (this.cardResponce.AccountSummary.points.collectedPoints - this.cardResponce.AccountSummary.points.redeemedPoints).ToString("N0", Digits.Local);
                    thresholdPoint = this.cardResponce.AccountSummary.points.threshold.ToString("N0", Digits.Local);
                    // The balance is read only inside the points check, so a response without
                    // points also loses the balance and use-by lines.
                    if (this.cardResponce.AccountSummary.balance != null)
                    {
                        balanceAmount = this.cardResponce.AccountSummary.balance.amount.ToString("N0", Digits.LocalFull);
                        balanceValidTo = this.cardResponce.AccountSummary.balance.validTo.ToShortDateString();
                    }
                }
            }
            // This reads balance without the null checks used above. A null AccountSummary or
            // balance throws into the catch, which leaves discountAmount empty. A zero or negative
            // discount also omits the partner line.
            try
            {
                if (this.cardResponce.AccountSummary.balance.discountAmount > 0)
                {
                    discountAmount = this.cardResponce.AccountSummary.balance.discountAmount.ToString("N0", Digits.LocalFull);
                }
            }
            catch
            {
                discountAmount = string.Empty;
            }


            result.Add(new string(' ', papertWidth));
            result.Add(formatLiner.Center("SAKUPLJENI BODOVI"));
            result.Add(new string('-', papertWidth));

            if (numberOfCollectedPoint != string.Empty)
                result.Add(formatLiner.FormatLine("UKUPNO SAKUPLJENI BODOVI:", numberOfCollectedPoint));
            if (thresholdPoint != string.Empty)
                result.Add(formatLiner.FormatLine("Prag za nagrađivanje:", thresholdPoint));

            result.Add(new string(' ', papertWidth));
            result.Add(formatLiner.Center("UŠTEDE SA SUPER KARTICOM"));
            result.Add(new string('-', papertWidth));

            if (profitAppDiscountAmount != string.Empty)
                result.Add(formatLiner.FormatLine(string.Format("Super cena ({0}):", currency), profitAppDiscountAmount));

            if (offerSavings != string.Empty)
                result.Add(formatLiner.FormatLine(string.Format("SK kuponi ({0}):", currency), offerSavings));


            result.Add(new string(' ', papertWidth));

            result.Add(new string('*', papertWidth));
            result.Add(formatLiner.Center("PRETHODNI OBRAČUNSKI PERIOD"));
            result.Add(formatLiner.Center("BODOVI ZA KORIŠĆENJE"));
            result.Add(new string('-', papertWidth));
            if (balanceAmount != string.Empty)
                result.Add(formatLiner.FormatLine(string.Format("Stanje bodova ({0}):", currency), balanceAmount));

            if (balanceValidTo != string.Empty)
                result.Add(formatLiner.FormatLine("Iskoristiti do:", balanceValidTo));


            if (discountAmount != string.Empty)
            {
                result.Add(formatLiner.FormatLine(string.Format("Klub partnera ({0}):", currency), discountAmount));
                // The partner-club use-by date is the last day of the current month by the local
                // clock. For example, any day in a February of a leap year gives the 29th.
                DateTime date = DateTime.Now;
                DateTime lastDayCurrentMonth = new DateTime (date.Year, date.Month, DateTime.DaysInMonth (date.Year, date.Month));
                result.Add(formatLiner.FormatLine("Iskoristiti do:", lastDayCurrentMonth.ToShortDateString()));
            }

            result.Add(new string('*', papertWidth));

            return result;
        }
    }
}
