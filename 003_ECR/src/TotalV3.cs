using System;

namespace ECR
{
    /// <summary>SPDH V3 there are multiple totals to support multibrand
    /// Totals V3</summary>
    public class TotalV3
    {
        /// <summary>do not limit to have acquirers in enum, it may change with multibrand support to V3</summary>
        public String AcquirerName;
        /// <summary>debit transaction count</summary>
        public String DebitTransactionCount;
        /// <summary>debit transaction amount</summary>
        public String DebitTransactionAmount;
        /// <summary>refund transaction count</summary>
        public String RefundTransactionCount;
        /// <summary>refund transaction amount</summary>
        public String RefundTransactionAmount;
        /// <summary>for processing by DE118</summary>
        public String BatchNumber;
        /// <summary>bool indicating more messages</summary>
        public String MoreMessages;

        /// <summary>
        /// Two separate totals strings, one from the terminal and one from the host, kept apart so
        /// they can be compared.
        /// </summary>
        public String SpdhTerminalTotals;
        public String SpdhHostTotals;
    }
}
