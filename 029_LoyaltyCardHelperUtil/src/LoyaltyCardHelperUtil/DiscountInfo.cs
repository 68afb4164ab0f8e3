/*
 * Serializable discount data: a period turnover, a percent and a short type code, all plain
 * members.
 */
using System.Runtime.Serialization;

namespace LoyaltyCardHelperUtil
{
    [DataContract]
    public class DiscountInfo
    {
        [DataMember]
        public decimal PeriodTurnover { get; set; }

        [DataMember]
        public decimal DiscountPercent { get; set; }

        [DataMember]
        public short DiscountType { get; set; }
    }
}
