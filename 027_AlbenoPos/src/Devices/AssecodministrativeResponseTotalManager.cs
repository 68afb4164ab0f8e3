/*
 * Turns the terminal's per-acquirer TotalV3 rows into display rows, taking out cashback amounts
 * found in the stored database totals. For each input row, amounts given in hundredths are
 * converted and the acquirer's PurchaseWithCashBack row supplies the cashback. The debit, refund,
 * cashback and net figures are then written as strings with two decimals. A null input list yields
 * an empty result.
 */
using System; 
using System.Collections.Generic;
using System.Linq; 

namespace Albeno.Pos.Devices
{
    internal class AssecodministrativeResponseTotalManager : IAdministrativeResponseTotalManager
    {
        private IList<AdministrativeResponseTotal> dataBaseTotals;
        private readonly IList<TotalV3> listTotalV3;

        internal AssecodministrativeResponseTotalManager(IList<AdministrativeResponseTotal> dataBaseTotals, IList<TotalV3> listTotalV3)
        {
            this.dataBaseTotals = dataBaseTotals;
            this.listTotalV3 = listTotalV3;
        }

        public IList<TotalV3> Manage()
        {
            IList<TotalV3> listTotalV3ToShow = new List<TotalV3>();

            if (listTotalV3 != null)
            {
                foreach (TotalV3 tv3 in listTotalV3)
                {
                    TotalV3 tv3ToShow = new TotalV3();

                    decimal amount = 0;
                    decimal amountRefund = 0;
                    decimal amountCashBack = 0;
                    int countCashBack = 0;

                    // The converted integer is divided by 100, so a value that converts to 150000
                    // gives 1500.00.
                    amount = (decimal)Pos.SCO.Converter.Convert2Int(tv3.DebitTransactionAmount) / 100;
                    amountRefund = (decimal)Albeno.Pos.SCO.Converter.Convert2Int(tv3.RefundTransactionAmount) / 100;

                    // A null acquirer name is treated as TOTAL, which matches the first cashback
                    // row of any card.
                    AdministrativeResponseTotal ar_Total = GetDataBaseCardTotal(tv3.AcquirerName ?? "TOTAL", Albeno.Pos.UI.Forms.EftTransactionType.PurchaseWithCashBack);

                    if (ar_Total != null)
                    {
                        amountCashBack = ar_Total.Amount2;
                        countCashBack = ar_Total.Count;
                    }

                    // Cashback is taken from the debit figure only: a debit of 1500.00 with
                    // cashback of 200.00 shows 1300.00.
                    tv3ToShow.DebitTransactionAmount = (amount - amountCashBack).ToString("0.00", Albeno.Pos.Formats.Digits.Local);
                    tv3ToShow.DebitTransactionCount = tv3.DebitTransactionCount;

                    if (amountRefund > 0)
                    {
                        tv3ToShow.RefundTransactionAmount = amountRefund.ToString("0.00", Albeno.Pos.Formats.Digits.Local);
                        tv3ToShow.RefundTransactionCount = tv3.RefundTransactionCount;
                    }

                    // Here the Spdh fields carry the cashback amount and count.
                    if (amountCashBack > 0)
                    {
                        tv3ToShow.SpdhHostTotals = amountCashBack.ToString("0.00", Albeno.Pos.Formats.Digits.Local);
                        tv3ToShow.SpdhTerminalTotals = countCashBack.ToString();
                    }

                    // The net amount subtracts refunds but not cashback, so 1500.00 minus a 250.00
                    // refund gives 1250.00.
                    tv3ToShow.AcquirerTransactionAmount = (amount - amountRefund).ToString("0.00", Albeno.Pos.Formats.Digits.Local);
                    tv3ToShow.AcquirerTransactionCount = (Albeno.Pos.SCO.Converter.Convert2Int(tv3.DebitTransactionCount) - Albeno.Pos.SCO.Converter.Convert2Int(tv3.RefundTransactionCount)).ToString();

                    tv3ToShow.AcquirerName = (tv3.AcquirerName ?? "TOTAL").TrimEnd();
                    listTotalV3ToShow.Add(tv3ToShow);
                }
            }

            return listTotalV3ToShow;
        }

        /// <summary>
        /// Returns null for a null or empty database list. TOTAL is matched after TrimEnd and
        /// regardless of case; other names are trimmed and compared exactly with the stored
        /// CardName, which is not trimmed.
        /// </summary>
        private AdministrativeResponseTotal GetDataBaseCardTotal(string cardName, Albeno.Pos.UI.Forms.EftTransactionType transactionType)
        {
            if (dataBaseTotals != null && dataBaseTotals.Count > 0)
            {
                if (cardName.TrimEnd().ToUpper() == "TOTAL")
                    return dataBaseTotals.Where(x => x.EftTransactionType == transactionType).FirstOrDefault();
                else
                    return dataBaseTotals.Where(x => x.EftTransactionType == transactionType && x.CardName == cardName.TrimEnd()).FirstOrDefault();
            }
            return null;
        }
    }
}
