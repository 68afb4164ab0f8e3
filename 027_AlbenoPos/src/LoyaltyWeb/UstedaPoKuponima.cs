using System.Collections.Generic;

namespace Albeno.Pos.LoyaltyWeb
{
    /// <summary>
    /// Till-side coupon saving of a sale; the converter maps BarKodPopusti to the library enum and
    /// passes CouponCode through as the same list.
    /// </summary>
    public class UstedaPoKuponima
    {
        /// <summary>
        /// BarKodPopusti (int)
        /// </summary>
        public BarKodPopusti BarKodPopusti { get; set; }

        /// <summary>
        /// IznosPopusta (decimal)
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// ValutaPopusta (string)
        /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// KodKupona (IList&lt;string&gt;)
        /// </summary>
        public IList<string> CouponCode { get; set; }
    }
}
