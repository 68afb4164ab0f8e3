/*
 * Builds the info slip for the layout used when no card configuration exists, as a list of text
 * lines sized to the paper width. Print reads the card response fields directly and turns each
 * value into a label-value line through the format liner, with '=' lines as section rules. Rows
 * are first prepared into locals, left as empty strings when their source object is null, and
 * later added only if not empty. The points, balance and accounting-period sections nest inside
 * one another, so each appears only when every outer object is present.
 */
using System;
using System.Collections.Specialized;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Formats;
using Albeno.Pos.Hosts;
using Albeno.Pos.LoyaltyWeb;
using Albeno.Pos.SCO;

namespace Albeno.Pos.ProfitApp
{
    public class SuperCardInfoFormatPrintCg : IStringCollectionFormatPrint
    {
        readonly int papertWidth;
        readonly ILoyaltyCardInfoResponse cardResponce;
        readonly Host host;
        readonly string cardNumber;
        readonly IFormatLiner formatLiner;

        internal SuperCardInfoFormatPrintCg(int papertWidth, ILoyaltyCardInfoResponse cardResponce, Host host, string cardNumber, IFormatLiner formatLiner)
        {
            this.papertWidth = papertWidth;
            this.cardResponce = cardResponce;
            this.host = host;
            this.cardNumber = cardNumber;
            this.formatLiner = formatLiner;
        }

        /// <summary>
        /// Each call builds a fresh collection from the stored response; nothing is cached between
        /// calls.
        /// </summary>
        public StringCollection Print()
        {
            StringCollection records = new StringCollection();

            #region Header
            records.Add(new string('=', papertWidth));
            records.Add(formatLiner.Center(String.Format("{0}{1}{2}", new string(' ', 4), " VELSAREN - INFO ", new string(' ', 4))));
            // The card number is printed masked, through GetMaskedNumber with 4, '*' and
            // VisibeFromRight, and wrapped in brackets.
            records.Add(formatLiner.Center(String.Format("[{0}]", cardNumber.GetMaskedNumber(4, '*', Converter.GetMaskedNumerType.VisibeFromRight))));
            records.Add(new string('=', papertWidth));
            #endregion //Header

            #region Section 1
            records.Add(formatLiner.Center("Stanje bodova"));
            records.Add(new string('=', papertWidth));

            // The period rows are built here but added only inside the balance block further down,
            // so they print only when AccountSummary, points and balance are all non-null, even if
            // AccountPeriod itself is set.
            string periodOrdinalRow = string.Empty;
            string periodStartDateRow = string.Empty;
            string periodEndDateRow = string.Empty;

            if (cardResponce.AccountPeriod != null)
            {
                periodOrdinalRow = formatLiner.FormatLine("Redni broj: ", cardResponce.AccountPeriod.ordinal.ToString("N0", Digits.LocalFull));
                periodStartDateRow = formatLiner.FormatLine("Datum početka: ", cardResponce.AccountPeriod.validFrom.ToShortDateString());
                periodEndDateRow = formatLiner.FormatLine("Datum završetka: ", cardResponce.AccountPeriod.validTo.ToShortDateString());
            }

            if (cardResponce.AccountSummary != null)
            {
                string spentAmountRow = string.Empty;
                string redeemedPointsRow = string.Empty;
                string loyaltyPriceSavingsRow = string.Empty;
                string couponSavingsRow = string.Empty;
                string otherSavingRow = string.Empty;
                string lastTransactionDateRow = string.Empty;

                // If analytics is null every row stays empty, and the analytics section below
                // prints just its title, rules and the savings heading.
                if (cardResponce.AccountSummary.analytics != null)
                {
                    spentAmountRow = formatLiner.FormatLine("Potrošen iznos: ", cardResponce.AccountSummary.analytics.amountSpent.ToString("N2", Digits.LocalFull));
                    redeemedPointsRow = formatLiner.FormatLine("Iskorišćeni bodovi: ", cardResponce.AccountSummary.analytics.amountRedeemed.ToString("N0", Digits.Local));
                    loyaltyPriceSavingsRow = formatLiner.FormatLine("Super cijena:", cardResponce.AccountSummary.analytics.loyaltyPriceSavings.ToString("N2", Digits.LocalFull));
                    couponSavingsRow = formatLiner.FormatLine("Kupon:", cardResponce.AccountSummary.analytics.offerSavings.ToString("N2", Digits.LocalFull));
                    otherSavingRow = formatLiner.FormatLine("Ostalo: ", cardResponce.AccountSummary.analytics.otherSavings.ToString("N2", Digits.LocalFull));
                    lastTransactionDateRow = formatLiner.FormatLine("Zadnja transakcija:", cardResponce.AccountSummary.analytics.lastTransactionDate.ToShortDateString());
                }

                #region Bodovna analitika
                if (cardResponce.AccountSummary.points != null) 
                {
                    // The printed balance is collected minus redeemed points, e.g. 1500 collected
                    // and 400 redeemed give 1100, formatted with N0 so no decimals appear.
                    records.Add(formatLiner.FormatLine("Stanje bodova:", (cardResponce.AccountSummary.points.collectedPoints - cardResponce.AccountSummary.points.redeemedPoints).ToString("N0", Digits.Local)));
                    records.Add(formatLiner.FormatLine("Prag:", cardResponce.AccountSummary.points.threshold.ToString("N0", Digits.Local)));
                    #endregion //Bodovna analitika

                    #region Balance
                    records.Add(new string('=', papertWidth));
                    records.Add(formatLiner.Center("Vrijednost bodova za trošenje"));
                    records.Add(new string('=', papertWidth));

                    // The balance line takes its currency name from the host's unit, not from the
                    // response.
                    if (cardResponce.AccountSummary.balance != null) 
                    {
                        records.Add(formatLiner.FormatLine(string.Format("SALDO NA RAČUNU [{0}]:", host.User.Point.Sector.Unit.CurrencyDisplayShortName), cardResponce.AccountSummary.balance.amount.ToString("N2", Digits.LocalFull)));
                        records.Add(formatLiner.FormatLine("Iskoristiti do:", cardResponce.AccountSummary.balance.validTo.ToShortDateString()));

                        #region Obracunski period
                        records.Add(new string('=', papertWidth));
                        records.Add(formatLiner.Center("Obračunski period"));
                        records.Add(new string('=', papertWidth));

                        // An empty string marks a row whose AccountPeriod was null; such rows are
                        // skipped while the section title and rules still print.
                        if (periodOrdinalRow != string.Empty)
                            records.Add(periodOrdinalRow);
                        if (periodStartDateRow != string.Empty)
                            records.Add(periodStartDateRow);
                        if (periodEndDateRow != string.Empty)
                            records.Add(periodEndDateRow);
                        records.Add(new string('=', papertWidth));
                        #endregion //Obracunski period
                    }
                }
                #endregion //Balance

                #region Analitika
                // The analytics title prints whenever AccountSummary is non-null, regardless of
                // whether points or balance were present.
                records.Add(formatLiner.Center("Analitika kartice"));
                records.Add(new string('=', papertWidth));

                if (spentAmountRow != string.Empty)
                    records.Add(spentAmountRow);

                if (redeemedPointsRow != string.Empty)
                    records.Add(redeemedPointsRow);

                records.Add(new string('-', papertWidth));
                // The savings heading is a label with an empty value and is always added, even
                // when every savings row below is empty.
                records.Add(formatLiner.FormatLine("Uštede:", string.Empty));

                if (loyaltyPriceSavingsRow != string.Empty)
                    records.Add(loyaltyPriceSavingsRow);
                if (couponSavingsRow != string.Empty)
                    records.Add(couponSavingsRow);
                if (otherSavingRow != string.Empty)
                    records.Add(otherSavingRow);
                if (lastTransactionDateRow != string.Empty)
                    records.Add(lastTransactionDateRow);
                #endregion //Analitika
            }
            // The closing rule is added even when AccountSummary is null, so such a slip holds
            // only the header, the first title and rules.
            records.Add(new string('=', papertWidth));
            #endregion //Section 1

            return records;
        }
    }
}
