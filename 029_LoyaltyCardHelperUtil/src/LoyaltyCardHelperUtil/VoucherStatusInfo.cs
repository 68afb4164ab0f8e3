/*
 * Serializable result for one voucher. It holds where and when its status changed (SifraOJ,
 * NazivOJ, BrojKase, DatumPromene, Kasir), its amount, validity window and limits, voucher and
 * point counts, and a voucher list. The error fields and IsOK are inherited from BaseInfo.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace LoyaltyCardHelperUtil
{
    [DataContract]
    public class VoucherStatusInfo : BaseInfo
    {

        [DataMember]
        public int SifraOJ { get; set; }

        [DataMember]
        public string NazivOJ { get; set; }

        [DataMember]
        public int BrojKase { get; set; }

        [DataMember]
        public System.DateTime DatumPromene { get; set; }

        [DataMember]
        public string Kasir { get; set; }

        [DataMember]
        public VoucherStatusType VoucherStatus { get; set; }

        [DataMember]
        public string SerialNumber { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public System.DateTime ValidFrom { get; set; }

        [DataMember]
        public System.DateTime ValidThru { get; set; }

        [DataMember]
        public int LengthCouponControl { get; set; }

        [DataMember]
        public decimal MinValueOnReceipt { get; set; }

        [DataMember]
        public VoucherStatistics VoucherStat { get; set; }

        [DataMember]
        public PointStatistics Points { get; set; }

        [DataMember]
        public IList<Voucher> Vouchers { get; set; }

        /// <summary>
        /// VoucherStat and Vouchers start empty. Points stays null and the DateTime fields stay at
        /// DateTime.MinValue until they are set.
        /// </summary>
        public VoucherStatusInfo()
            : base()
        {
            VoucherStat = new VoucherStatistics();
            Vouchers = new List<Voucher>();
        }
    }
}
