/*
 * Builds per-card settlement rows (TotalV3) from an Ingenico Bull terminal's administrative
 * response. For each card total, amounts are divided by 100 to give two-decimal values. A refund
 * amount and count are looked up among stored totals with the same card name and type
 * PurchaseWithCashBack. Debit, refund, credit and net figures are then formatted as text. The
 * second class first appends a fixed MASTERCARD entry to the response, then also takes the refund
 * count off the debit count, and leaves credit and net fields unset.
 */
using Albeno.Pos.UI.Forms;
using System.Collections.Generic;
using System.Linq;

namespace Albeno.Pos.Devices
{
    internal class BullAdministrativeResponseTotalManager : IAdministrativeResponseTotalManager
    {
        private IList<AdministrativeResponseTotal> dataBaseTotals;
        internal BullAdministrativeResponseTotalManager(IList<AdministrativeResponseTotal> dataBaseTotals)
        {
            this.dataBaseTotals = dataBaseTotals;
        }
        public IList<TotalV3> Manage(Albeno.IngenicoBull.IAdministrativeResponse response)
        {
            IList<TotalV3> totals = new List<TotalV3>();
            // A null or empty card list gives an empty result rather than null.
            if (response.CardTotal.CardTotal != null && response.CardTotal.CardTotal.Count > 0)
            {
                foreach (var cardTotal in response.CardTotal.CardTotal)
                {
                    TotalV3 total = new TotalV3();
                    total.AcquirerName = cardTotal.CardName;
                    // Example: DebitsAmount 12345 and CreditsAmount 2000 become 123.45 and 20.00.
                    decimal debitAmoutn = (decimal)cardTotal.DebitsAmount / 100;
                    decimal creditAmoutn = (decimal)cardTotal.CreditsAmount / 100;
                    decimal refundAmount = 0;
                    int refundCount = 0;

                    // Only a stored total of type PurchaseWithCashBack with the same card name
                    // counts as a refund; its Amount2 and Count are used, and with no match both
                    // stay 0.
                    AdministrativeResponseTotal dataBaseCardTotal = GetDataBaseCardTotal(cardTotal.CardName, EftTransactionType.PurchaseWithCashBack);
                    if (dataBaseCardTotal != null)
                    {
                        refundAmount = dataBaseCardTotal.Amount2;
                        refundCount = dataBaseCardTotal.Count;
                    }
                    // The refund is taken off the debit amount but not off the debit count: with
                    // 123.45 in debits and a stored 5.00, the row shows 118.45 and the terminal's
                    // debit count unchanged.
                    total.DebitTransactionAmount = (debitAmoutn - refundAmount).ToString(@"0.00", Formats.Digits.Local);
                    total.DebitTransactionCount = cardTotal.DebitsNumberOf.ToString();
                    // Refund and credit fields are filled only when their amount is positive, so
                    // they stay unset for cards with none.
                    if (refundAmount > 0)
                    {
                        total.RefundTransactionAmount = refundAmount.ToString(@"0.00", Formats.Digits.Local);
                        total.RefundTransactionCount = refundCount.ToString();
                    }
                    if (creditAmoutn > 0)
                    {
                        total.SpdhHostTotals = creditAmoutn.ToString(@"0.00", Formats.Digits.Local);
                        total.SpdhTerminalTotals = cardTotal.CreditsNumberOf.ToString();
                    }
                    // Net acquirer figures subtract credits from debits without the stored refund:
                    // 123.45 - 20.00 gives 103.45, and the count is debits minus credits.
                    total.AcquirerTransactionAmount = (debitAmoutn - creditAmoutn).ToString(@"0.00", Formats.Digits.Local);
                    total.AcquirerTransactionCount = (cardTotal.DebitsNumberOf - cardTotal.CreditsNumberOf).ToString();
                    totals.Add(total);
                }
            }
            return totals;
        }

        /// <summary>
        /// Returns the first matching stored total, or null when the list is null, empty or has no
        /// match.
        /// </summary>
        private AdministrativeResponseTotal GetDataBaseCardTotal(string cardName, EftTransactionType transactionType)
        {
            if (dataBaseTotals != null && dataBaseTotals.Count > 0)
            {
                return dataBaseTotals.FirstOrDefault(x => x.EftTransactionType == transactionType && x.CardName == cardName);
            }
            return null;
        }
    }
    /// <summary>
    /// Containt totals for reverse, transaction
    /// </summary>
    internal class AdministrativeResponseTotal
    {
        internal EftTransactionType EftTransactionType { get; set; }
        internal string CardName { get; set; }
        internal decimal Amount { get; set; }
        /// <summary>
        /// Amount2 is the value both managers use as the refund amount; Amount is not read by
        /// either of them.
        /// </summary>
        internal decimal Amount2 { get; set; }
        internal int Count { get; set; }
    }
    internal class BullAdministrativeResponseTotalManagerTest01 : IAdministrativeResponseTotalManager
    {
        private IList<AdministrativeResponseTotal> dataBaseTotals;
        internal BullAdministrativeResponseTotalManagerTest01(IList<AdministrativeResponseTotal> dataBaseTotals)
        {
            this.dataBaseTotals = dataBaseTotals;
        }
        public IList<TotalV3> Manage(Albeno.IngenicoBull.IAdministrativeResponse response)
        {
            IList<TotalV3> totals = new List<TotalV3>();

            // Appends to the caller's response list, so the response object is changed and this
            // entry appears in every result: 50000 becomes 500.00 over 6 debits, minus any stored
            // refund for that card name.
            response.CardTotal.CardTotal.Add(new Albeno.IngenicoBull.CardTotal()
            {
                AdjustmentsAmount = 0,
                AdjustmentsNumberOf = 0,
                CardName = "MASTERCARD",
                DebitsAmount = 50000,
                DebitsNumberOf = 6
            });

            if (response.CardTotal.CardTotal != null && response.CardTotal.CardTotal.Count > 0)
            {
                foreach (var cardTotal in response.CardTotal.CardTotal)
                {
                    TotalV3 total = new TotalV3();
                    total.AcquirerName = cardTotal.CardName;
                    decimal debitAmoutn = (decimal)cardTotal.DebitsAmount / 100;
                    int debitCount = cardTotal.DebitsNumberOf;

                    decimal refundAmount = 0;
                    int refundCount = 0;

                    AdministrativeResponseTotal dataBaseCardTotal = GetDataBaseCardTotal(cardTotal.CardName, EftTransactionType.PurchaseWithCashBack);
                    if (dataBaseCardTotal != null)
                    {
                        refundAmount = dataBaseCardTotal.Amount2;
                        refundCount = dataBaseCardTotal.Count;
                    }
                    total.DebitTransactionAmount = (debitAmoutn - refundAmount).ToString(@"0.00", Formats.Digits.Local);
                    // Here the refund count is also taken off the debit count, so 6 debits with 2
                    // stored refunds give 4.
                    total.DebitTransactionCount = (debitCount - refundCount).ToString();
                    if (refundAmount > 0)
                    {
                        total.RefundTransactionAmount = refundAmount.ToString(@"0.00", Formats.Digits.Local);
                        total.RefundTransactionCount = refundCount.ToString();
                    }
                    // Credit and net acquirer fields are left unset in these rows.
                    totals.Add(total);
                }
            }
            return totals;
        }

        /// <summary>
        /// Same lookup as the first class: first stored total matching type and card name, or null.
        /// </summary>
        private AdministrativeResponseTotal GetDataBaseCardTotal(string cardName, EftTransactionType transactionType)
        {
            if (dataBaseTotals != null && dataBaseTotals.Count > 0)
            {
                return dataBaseTotals.FirstOrDefault(x => x.EftTransactionType == transactionType && x.CardName == cardName);
            }
            return null;
        }
    }
}
