/*
 * Builds the text lines of a card transaction slip, and of a shorter cashier copy, as a
 * StringCollection. Labels come from Strings.List and amounts are formatted "N2" with
 * Formats.Digits.LocalFull. TransactionReport writes a header, the transaction GUID on two lines,
 * card state, totals, discount, optional balances, turnover and limits, then the owner and user
 * names. CashierTransactionReport copies header and GUID lines from a report built by
 * TransactionReport and adds the paid amount and names. Every formatted line uses column widths
 * that add up to 30, e.g. {0,-15}{1,15} puts the label left in 15 characters and the value right
 * in 15.
 */
namespace Albeno.Pos
{
    using System;
    using System.Collections.Specialized;
    using Configuration;
    using Hosts;
    using SCO;
    using UI;

    using Albeno.Pos.CardsServer;

    /// <summary>
    /// Cards service transaction report.    
    /// </summary>
    internal class CardsTransactionReport : ICardsTransactionReport
    {
        private readonly Host host;

        /// <summary>
        /// Initializes a new instance of the CardsServiceTransactionReport class.   
        /// </summary>
        /// <param name="host">Host class.</param>
        internal CardsTransactionReport(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// Cards service transaction report.
        /// </summary>
        /// <param name="card">Card.</param>
        /// <param name="guid">Guid.</param>
        /// <param name="payments">Payments.</param>
        /// <param name="internalCardDiscountManager">Internal card discount manager.</param>
        /// <returns>Transaction report information.</returns>
        public StringCollection TransactionReport(Card card, Guid guid, CardPaymentParameters payments, InternalCardDiscountManager internalCardDiscountManager)
        {
            OnLogger.OnDebugLog("Preparing transaction report.");
            StringCollection result = new StringCollection();
            result.Add(Strings.List[159].ToUpper());
            result.Add(Strings.List[187]);
            result.Add(Strings.List[185]);

            // The default GUID text is 36 characters. It is split into the first 30 and the last
            // 6, so that neither line is wider than 30.
            string guidStr = guid.ToString().ToUpper();
            result.Add(guidStr.Substring(0, 30));
            result.Add(guidStr.Substring(30, 6));
            result.Add(string.Empty);

            // An expiry equal to DateTime.MinValue is left off the slip.
            if (card.Expired > DateTime.MinValue)
            {
                result.Add(string.Format("{0,-16}{1,14}", Strings.List[304], card.Expired.ToString("dd.MM.yyyy")));
            }

            // A payment card prints Strings.List[6] and any other card prints Strings.List[7].
            result.Add(string.Format("{0,-16}{1,14}", Strings.List[326], Strings.List[card.IsPaymentCard ? 6 : 7]));

            result.Add(Strings.List[185]);
            result.Add(string.Format("{0,-15}{1,15}", Strings.List[188], internalCardDiscountManager.TotalBefore.ToString("N2", Formats.Digits.LocalFull)));
            // Prints Limit plus Payments; for example, a Limit of 300.00 and Payments of 200.00
            // print 500.00.
            result.Add(string.Format("{0,-15}{1,15}", Strings.List[189], (payments.Limit + payments.Payments).ToString("N2", Formats.Digits.LocalFull)));
            result.Add(string.Format("{0,-15}{1,15}", Strings.List[190], payments.Leftover.ToString("N2", Formats.Digits.LocalFull)));
            decimal appliedDiscount = internalCardDiscountManager.AppliedTotal;
            if (appliedDiscount > 0)
            {
                // The percentage replaces "#" in the label. For example, an applied discount of 50
                // on a TotalBefore of 400 gives 50 * 100 / 400 = 12.5, printed as 12.50 with an
                // amount of 50.00.
                result.Add(string.Format("{0,-15}{1,15}", Strings.List[327].Replace("#", (appliedDiscount * 100 / internalCardDiscountManager.TotalBefore).ToString("N2", Formats.Digits.LocalFull)), appliedDiscount.ToString("N2", Formats.Digits.LocalFull)));
            }
            else
            {
                // A zero or negative applied discount prints a zero line under Strings.List[191]
                // instead.
                result.Add(string.Format("{0,-15}{1,15}", Strings.List[191], 0.0M.ToString("N2", Formats.Digits.LocalFull)));
            }

            result.Add(Strings.List[185]);
            // Balance lines appear only when the user's rights contain key 21 with a true value.
            if (host.User.Rights.Contains(21) && (bool)host.User.Rights[21])
            {
                // For credit type 3671, take AvailableAmount 1000, AvailablePersonalAmount 400,
                // Limit 300 and Payments 100. The lines print 1000 - 400 - 300 = 300, then 400 -
                // 100 = 300, then 1000 - 300 - 100 = 600, which is the sum of the first two. The
                // last line prints Amount - 400.
                if (card.CreditTypeId == 3671)
                {
                    result.Add(string.Format("{0,-15}{1,15}", Strings.List[556], (card.AvailableAmount - card.AvailablePersonalAmount - payments.Limit).ToString("N2", Formats.Digits.LocalFull)));
                    result.Add(string.Format("{0,-15}{1,15}", Strings.List[557], (card.AvailablePersonalAmount - payments.Payments).ToString("N2", Formats.Digits.LocalFull)));
                    result.Add(string.Format("{0,-15}{1,15}", Strings.List[558], (card.AvailableAmount - payments.Limit - payments.Payments).ToString("N2", Formats.Digits.LocalFull)));
                    result.Add(string.Format("{0,-16}{1,14}", Strings.List[323], (card.Amount - payments.Limit - payments.Payments).ToString("N2", Formats.Digits.LocalFull)));
                }
                else
                {
                    // Other credit types subtract only Limit, not Payments.
                    result.Add(string.Format("{0,-15}{1,15}", Strings.List[321], (card.AvailableAmount - payments.Limit).ToString("N2", Formats.Digits.LocalFull)));
                    result.Add(string.Format("{0,-16}{1,14}", Strings.List[323], (card.Amount - payments.Limit).ToString("N2", Formats.Digits.LocalFull)));
                }
            }

            // Adds host.Carder.Turnover to the card's own turnover.
            result.Add(string.Format("{0,-16}{1,14}", Strings.List[306], (card.Turnover + host.Carder.Turnover).ToString("N2", Formats.Digits.LocalFull)));
            // Adds this transaction's Limit plus Payments to the card's daily turnover.
            result.Add(string.Format("{0,-15}{1,15}", Strings.List[504], (card.DailyTurnover + payments.Limit + payments.Payments).ToString("N2", Formats.Digits.LocalFull)));
            result.Add(Strings.List[505]);

            string dailyLimit = "-";
            string transactionLimit = "-";

            // A limit of decimal.MaxValue is printed as "-" rather than as a number.
            if (card.DailyLimit != decimal.MaxValue)
            {
                dailyLimit = card.DailyLimit.ToString("N2", Formats.Digits.LocalFull);
            }

            if (card.TransactionLimit != decimal.MaxValue)
            {
                transactionLimit = card.TransactionLimit.ToString("N2", Formats.Digits.LocalFull);
            }

            result.Add(string.Format("{0,-15}{1,15}", Strings.List[506], dailyLimit));
            // Right-aligns the label in 21 characters and the value in 9, unlike the left-aligned
            // labels above.
            result.Add(string.Format("{0,21}{1,9}", Strings.List[507], transactionLimit));
            result.Add(string.Empty);
            if (card.Owner != null)
            {
                result.Add(card.Owner.Name);
            }

            if (card.User != null)
            {
                result.Add(card.User.Name);
            }

            return result;
        }

        /// <summary>
        /// Cards service cashier transaction report.
        /// </summary>
        /// <param name="report">Report</param>
        /// <param name="card">Card.</param>
        /// <param name="payments">Payments.</param>
        /// <returns>Cashier transaction report.</returns>
        public StringCollection CashierTransactionReport(StringCollection report, Card card, CardPaymentParameters payments)
        {
            // A null report, such as the one CardsTransactionNull returns, yields no cashier copy.
            if (report == null)
            {
                OnLogger.OnDebugLog("Cashier transaction report returned null. Transaction report parameter is null.");
                return null; 
            }

            OnLogger.OnDebugLog("Preparing cashier transaction report.");
            StringCollection result = new StringCollection();
            // The indexes match TransactionReport's layout: 0 to 2 are the header and 3 and 4 are
            // the two GUID parts; changing that layout breaks this copy.
            result.Add(report[0]);
            result.Add(report[1]);
            result.Add(report[2]);
            result.Add(Strings.List[193]);
            result.Add(Strings.List[185]);
            result.Add(report[3]);
            result.Add(report[4]);
            result.Add(string.Empty);
            // Same Limit plus Payments sum as the Strings.List[189] line of TransactionReport.
            result.Add(string.Format("{0,-15}{1,15}", Strings.List[192], (payments.Limit + payments.Payments).ToString("N2", Formats.Digits.LocalFull)));
            result.Add(string.Empty);
            if (card.Owner != null)
            {
                result.Add(card.Owner.Name);
            }

            if (card.User != null)
            {
                result.Add(card.User.Name);
            }

            result.Add(string.Empty);
            result.Add(Strings.List[186]);

            return result;
        }
    }
}
