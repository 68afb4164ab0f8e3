using System;
using System.Collections.Generic;

namespace Albeno.Pos
{
    /// <summary>
    /// Karakteristike pojedinaca popusta.
    /// </summary>
    internal class DiscountParameters
    {
        private int acModel;
        private decimal percent;
        private int id;
        private decimal price;

        private IList<String> loyaltySeries;
        private IList<String> loyaltyClubCards;
        public DiscountParameters()
            : base()
        {
            loyaltySeries = new List<String>();
            loyaltyClubCards = new List<String>();
        }

        public DiscountParameters(int acModel, int id)
            : this()
        {
            this.acModel = acModel;
            this.id = id;
        }

        /// <summary>
        /// Postavlja tablicu kalkulatora "s_AC".
        /// </summary>
        /// <value>Tablica kalkulatora.</value>
        public int AcModel { get { return acModel; } set { acModel = value; } }
        /// <summary>
        /// Postavlja iznos popusta u postocima.
        /// </summary>
        /// <value>Postotak popusta.</value>
        public decimal Percent { get { return percent; } set { percent = value; } }
        /// <summary>
        /// Postavlja šifru popusta.
        /// </summary>
        /// <value>Šifra popusta u datoj tablici kalkulatora.</value>
        public int Id { get { return id; } set { id = value; } }

        public decimal Price { get { return price; } set { price = value; } }

        /// <summary>
        /// Lista od loyalty kartica ili opsega loyalty kartica.
        /// </summary>
        /// <value>
        /// Lista karaktera oblika:
        /// Ili "ne", gde je oznaka dinamičkog popusta isključiva, jedina moguća oznaka u dotičnoj listi,
        /// ili padajući niz naziva loyalty kartica što dolazi uz neophodni logički operator.
        /// Na primer, za nazive loyalty kartica odvojene sa ",", shvata se operator ILI,
        /// dok za "-" opseg. Moguće je kombinovati lista možebitnoj uslova, koji se verifikuju
        /// u iteracija.
        /// </value>
        public System.Collections.Generic.IList<string> LoyaltySeries { get { return loyaltySeries; } }

        /// <summary>
        /// Lista od loyalty kartica ili opsega loyalty kartica.
        /// </summary>
        /// <value>
        /// Lista karaktera oblika:
        /// Ili "ne", gde je oznaka dinamičkog popusta isključiva, jedina moguća oznaka u dotičnoj listi,
        /// ili padajući niz naziva loyalty kartica što dolazi uz neophodni logički operator.
        /// Na primer, za nazive loyalty kartica odvojene sa ",", shvata se operator ILI,
        /// dok za "-" opseg. Moguće je kombinovati lista možebitnoj uslova, koji se verifikuju
        /// u iteracija.
        /// </value>
        public System.Collections.Generic.IList<string> LoyaltyClubCards { get { return loyaltyClubCards; } }

        /// <summary>
        /// Uzima primerak datog objekta.
        /// </summary>
        /// <returns>Primerak objekta.</returns>
        public DiscountParameters Copy()
        {
            // The loyalty lists are shared with the original, not copied, so changing a copy's
            // list changes the original's list too.
            return new DiscountParameters()
            {
                AcModel = AcModel,
                Percent = Percent,
                Id = Id,
                Price = Price,
                loyaltySeries = loyaltySeries,
                loyaltyClubCards = loyaltyClubCards
            };
        }
    }
}
