/*
 * Builds display TotalV3 rows from the per-card totals of an IAdministrativeResponse, taking out
 * cashback found in the stored database totals. Each CardTotal gives one row: amounts in
 * hundredths are divided by 100 and the card's PurchaseWithCashBack row supplies the cashback. The
 * debit, cashback, credit and net figures are then written with two decimals. Only the inner
 * CardTotal list is checked, so response and response.CardTotal must be non-null; a null or empty
 * inner list yields an empty result.
 */
using Albeno.IngenicoBull;
using System.Collections.Generic;
using System.Linq; 

namespace Albeno.Pos.Devices
{
    internal class BullAdministrativeResponseTotalManager:IAdministrativeResponseTotalManager
    {
        private IList<AdministrativeResponseTotal> dataBaseTotals;
        private readonly IAdministrativeResponse response;

        internal BullAdministrativeResponseTotalManager(IList<AdministrativeResponseTotal> dataBaseTotals,  IAdministrativeResponse response)
        {
            this.dataBaseTotals = dataBaseTotals;
            this.response = response;
        }
            
        public IList<TotalV3> Manage()
        {
            IList<TotalV3> listTotalV3ToShow = new List<TotalV3>();

            if (response.CardTotal.CardTotal != null && response.CardTotal.CardTotal.Count > 0)
            {
                foreach (CardTotal cardTotal in response.CardTotal.CardTotal)
                {
                    TotalV3 tv3 = new TotalV3();
                    tv3.AcquirerName = cardTotal.CardName;

                    decimal amount = 0;
                    decimal amountCredits = 0;
                    decimal amountCashBack = 0;
                    int countCashBack = 0;

                    // The cast to decimal happens before the division, so 12345 becomes 123.45
                    // with no integer truncation.
                    amount = (decimal)cardTotal.DebitsAmount / 100;
                    amountCredits = (decimal)cardTotal.CreditsAmount / 100;

                    AdministrativeResponseTotal ar_Total = GetDataBaseCardTotal(cardTotal.CardName, Albeno.Pos.UI.Forms.EftTransactionType.PurchaseWithCashBack);

                    if (ar_Total != null)
                    {
                        amountCashBack = ar_Total.Amount2;
                        countCashBack = ar_Total.Count;
                    }

                    tv3.DebitTransactionAmount = (amount - amountCashBack).ToString("0.00", Albeno.Pos.Formats.Digits.Local);
                    tv3.DebitTransactionCount = cardTotal.DebitsNumberOf.ToString();

                    // Unlike AssecodministrativeResponseTotalManager, here the refund fields carry
                    // the cashback and the Spdh fields carry the credits.
                    if (amountCashBack > 0)
                    {
                        tv3.RefundTransactionAmount = amountCashBack.ToString("0.00", Albeno.Pos.Formats.Digits.Local);
                        tv3.RefundTransactionCount = countCashBack.ToString();                        
                    }

                    if (amountCredits > 0)
                    {
                        tv3.SpdhHostTotals = amountCredits.ToString("0.00", Albeno.Pos.Formats.Digits.Local);
                        tv3.SpdhTerminalTotals = cardTotal.CreditsNumberOf.ToString();
                    }

                    // The net amount and count subtract credits but not cashback, so debits of
                    // 1500.00 and credits of 250.00 give 1250.00.
                    tv3.AcquirerTransactionAmount = (amount - amountCredits).ToString("0.00", Albeno.Pos.Formats.Digits.Local);
                    tv3.AcquirerTransactionCount = (cardTotal.DebitsNumberOf - cardTotal.CreditsNumberOf).ToString();

                    listTotalV3ToShow.Add(tv3);
                }
            }

            return listTotalV3ToShow;
        }

        /// <summary>
        /// Card names are compared exactly, with no trimming and no TOTAL case; a null or empty
        /// database list returns null, so cashback stays 0.
        /// </summary>
        private AdministrativeResponseTotal GetDataBaseCardTotal(string cardName, Albeno.Pos.UI.Forms.EftTransactionType transactionType)
        {
            if (dataBaseTotals != null && dataBaseTotals.Count > 0)
            {
                return dataBaseTotals.Where(x => x.EftTransactionType == transactionType && x.CardName == cardName).FirstOrDefault();
            }
            return null;
        }
    }
}
