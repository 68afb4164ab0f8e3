/*
 * Outcome returned by the storage strategies. The defaults describe success (Ok_Web true, Ok_Sql
 * SqlNone, an empty message and Accepted), and the savers overwrite fields when something fails.
 */
using VR_API.ENUM;

namespace VR_API.CLASS_OBJECT
{
    public class VReceiptError
    {
        public VReceiptError()
        {
            Ok_Web=true;
            Ok_Sql = VReceiptSqlErrorType.SqlNone;
            Message = string.Empty;
            VReceiptResponseTransaction = ENUM.VReceiptResponseTransactionFlag.Accepted;
        }

        public bool Ok_Web { get; set; }
        public VReceiptSqlErrorType Ok_Sql { get; set; }
        public string Message { get; set; }
        public ENUM.VReceiptResponseTransactionFlag VReceiptResponseTransaction { get; set; }
    }
}
