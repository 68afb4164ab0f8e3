/*
 * Row read back by Sql.GetVReceiptJSON. Posalji is true only when the row is unsent and its flag
 * is not 99.
 */
using VR_API.ENUM;

namespace VR_API.CLASS_OBJECT
{
    public class VReceiptJson
    {
        public string GetMetaData { get; set; }
        public bool GetPoslato { get; set; }
        public VReceiptResponseTransactionFlag GetVReceiptResponseTransactionFlag { get; set; }
        public bool Posalji { get; set; }


    }
}
