using System.Collections.Generic;

namespace VR_API.JSON
{
    /// <summary>
    /// The e-receipt service's answer: a status text and one transaction per posted document,
    /// whose flag is a VReceiptResponseTransactionFlag value.
    /// </summary>
    public class JVReceiptResponseRoot
    {
        public string status { get; set; }
        public List<JVReceiptResponseRootTransactions> transactions { get; set; }
    }

    public class JVReceiptResponseRootTransactions
    {
        public int transaction_flag { get; set; }
    }
}
