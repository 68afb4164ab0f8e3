using System;
using Albeno.Pos.Discounts;

namespace Albeno.Pos
{
    /// <summary>
    /// Entitet koji registruje koliko je totalnih poena koje je program dodelio na racun po cupon popustu.
    /// </summary>
    class TotalPointsByCouponDiscount
    {
        /// <summary>
        /// Cupon popust.
        /// </summary>
        public CouponDiscount CouponDiscount { get; set; }

        /// <summary>
        /// Broj poena koje je cupon popust dodelio na racun.
        /// </summary>
        public int TotalPoints { get; set; }
    }

    /// <summary>
    /// Predstavlja entitet za cuvanje broja poena iz itema koje se duguju za jedan cupon.
    /// </summary>
    class PointItem
    {
        /// <summary>
        /// Identifikator itema.
        /// </summary>
        public String Identifier { get; set; }

        /// <summary>
        /// Kolicina traženih bodova
        /// </summary>
        public int Quantity { get; set; }

        /// <summary>
        /// Cupon kome pripadaju ovi bodovi.
        /// </summary>
        public CouponDiscount CouponDiscount { get; set; }
    }
}
