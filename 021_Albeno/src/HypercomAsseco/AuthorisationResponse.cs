/*
 * Holds the reply of one terminal transaction as strings plus two numeric amounts.
 * AuthorisationResponseManager fills it from the adapter after a send. Each property is a plain
 * get/set with no checks, so any value, including null, is stored as given. The per-acquirer
 * totals live in a list created with the object; SetTotalsV3 replaces its contents from the
 * terminal's TotalV3 entries. TOTALV3s hands out that same list instance, so holders see later
 * SetTotalsV3 calls and can also change it.
 */
using System;
using System.Collections.Generic;
using ECR;

namespace Albeno.HypercomAsseco
{
    public class AuthorisationResponse : IAuthorisationResponse
    {
        private string transactionNumber;
        private string authorizationCode;
        private string cardType;
        private string cardNumber;
        private string transactionDate;
        private string transactionTime;
        private string tidNumber;
        private string midNumber;
        private string companyName;
        private string batchNumber;
        private string emvData;
        private string retrievalReferenceNumber;
        private string transactionFlag;
        private string fullResponseCode;
        private string signatureLine;
        /// <summary>
        /// Created with the object and never reassigned; SetTotalsV3 clears and refills it in
        /// place, so a reference taken from TOTALV3s stays current.
        /// </summary>
        private List<GetTotalsV3> totalV3s = new List<GetTotalsV3>();

        public string TransactionNumber
        {
            get { return transactionNumber; }
            set { transactionNumber = value; }
        }

        public string AuthorizationCode
        {
            get { return authorizationCode; }
            set { authorizationCode = value; }
        }

        public string CardType
        {
            get { return cardType; }
            set { cardType = value; }
        }

        public string CardNumber
        {
            get { return cardNumber; }
            set { cardNumber = value; }
        }

        public string TransactionDate
        {
            get { return transactionDate; }
            set { transactionDate = value; }
        }

        public string TransactionTime
        {
            get { return transactionTime; }
            set { transactionTime = value; }
        }

        public string TidNumber
        {
            get { return tidNumber; }
            set { tidNumber = value; }
        }

        public string MidNumber
        {
            get { return midNumber; }
            set { midNumber = value; }
        }

        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }

        public string BatchNumber
        {
            get { return batchNumber; }
            set { batchNumber = value; }
        }

        public string EmvData
        {
            get { return emvData; }
            set { emvData = value; }
        }

        public string RetrievalReferenceNumber
        {
            get { return retrievalReferenceNumber; }
            set { retrievalReferenceNumber = value; }
        }

        public string TransactionFlag
        {
            get { return transactionFlag; }
            set { transactionFlag = value; }
        }

        public string FullResponseCode
        {
            get { return fullResponseCode; }
            set { fullResponseCode = value; }
        }

        public string SignatureLine
        {
            get { return signatureLine; }
            set { signatureLine = value; }
        }

        /// <summary>
        /// Text as read from the adapter; the manager stores an empty string here when that read
        /// throws.
        /// </summary>
        public string InstallmentsNumber { get; set; }

        /// <summary>
        /// Unlike the text fields, the manager copies both amounts without a try/catch, so a
        /// failing read of either escapes Manage.
        /// </summary>
        public long TransactionAmount1 { get; set; }

        public int CashAmount { get; set; }

        /// <summary>
        /// Read-only property, but the returned list is mutable and is this object's own list
        /// rather than a copy.
        /// </summary>
        public List<GetTotalsV3> TOTALV3s
        {
            get { return totalV3s; }
        }

        /// <summary>
        /// Clears first, so the list ends up with exactly one entry per element of totals. If
        /// totals is null, the foreach throws after the clear and the list is left empty.
        /// </summary>
        public void SetTotalsV3(List<TotalV3> totals)
        {
            totalV3s.Clear();

            GetTotalsV3 item;
            foreach (TotalV3 total in totals)
            {
                item = new GetTotalsV3();
                // Each field is copied in its own try/catch so one failing read keeps the rest of
                // the entry. Text fields fall back to an empty string; amounts, counts and the two
                // Spdh totals fall back to "0". Failures are logged at debug level only.
                try
                {
                    item.AcquirerName = total.AcquirerName;
                }
                catch (Exception e)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("SetTotalsV3***AcquirerName ===> {0}.", e.Message);
                    }
                    item.AcquirerName = string.Empty;
                }
                try
                {
                    item.BatchNumber = total.BatchNumber;
                }
                catch (Exception e)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("SetTotalsV3***BatchNumber ===> {0}.", e.Message);
                    }
                    item.BatchNumber = string.Empty;
                }
                try
                {
                    item.DebitTransactionAmount = total.DebitTransactionAmount;
                }
                catch (Exception e)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("SetTotalsV3***DebitTransactionAmount ===> {0}.", e.Message);
                    }
                    item.DebitTransactionAmount = "0";
                }
                try
                {
                    item.DebitTransactionCount = total.DebitTransactionCount;
                }
                catch (Exception e)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("SetTotalsV3***DebitTransactionCount ===> {0}.", e.Message);
                    }
                    item.DebitTransactionCount = "0";
                }
                try
                {
                    item.MoreMessages = total.MoreMessages;
                }
                catch (Exception e)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("SetTotalsV3***MoreMessages ===> {0}.", e.Message);
                    }
                    item.MoreMessages = string.Empty;
                }
                try
                {
                    item.RefundTransactionAmount = total.RefundTransactionAmount;
                }
                catch (Exception e)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("SetTotalsV3***RefundTransactionAmount ===> {0}.", e.Message);
                    }
                    item.RefundTransactionAmount = "0";
                }
                try
                {
                    item.RefundTransactionCount = total.RefundTransactionCount;
                }
                catch (Exception e)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("SetTotalsV3***RefundTransactionCount ===> {0}.", e.Message);
                    }
                    item.RefundTransactionCount = "0";
                }
                try
                {
                    item.SpdhHostTotals = total.SpdhHostTotals;
                }
                catch (Exception e)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("SetTotalsV3***SpdhHostTotals ===> {0}.", e.Message);
                    }
                    item.SpdhHostTotals = "0";
                }
                try
                {
                    item.SpdhTerminalTotals = total.SpdhTerminalTotals;
                }
                catch (Exception e)
                {
                    if (Logger.Log.IsDebugEnabled)
                    {
                        Logger.Log.DebugFormat("SetTotalsV3***SpdhTerminalTotals ===> {0}.", e.Message);
                    }
                    item.SpdhTerminalTotals = "0";
                }

                // Reached for every input element even when all its fields fell back to defaults,
                // so the output count matches the input count.
                totalV3s.Add(item);
            }
        }
    }
}
