/*
 * Holds one day's debit and refund totals and their counts as read-write properties, each field
 * starting at zero. Callers set and read them directly, with no checks on sign or range.
 */
namespace Albeno.Pos.Devices {
    class DailyStatistics : IDailyStatistics {
        private decimal debitTotal = 0;
        public decimal DebitTotal {
            get { return debitTotal; }
            set { debitTotal = value; }
        }

        private int debitCount = 0;
        public int DebitCount {
            get { return debitCount; }
            set { debitCount = value; }
        }

        private decimal refundTotal = 0;
        public decimal RefundTotal {
            get { return refundTotal; }
            set { refundTotal = value; }
        }

        private int refundCount = 0;
        public int RefundCount {
            get { return refundCount; }
            set { refundCount = value; }
        }
    }
}
