using System;
using System.Collections.Generic;

namespace Albeno.Pos.LoyaltyWeb
{
    /// <summary>
    /// Class is used to hold the information about the purchase
    /// Type of payment, sales items and the ammoutn of points gained by purchase
    /// </summary>
    public class SetTransactionOnLine 
    {
        /// <summary>
        /// The lists are stored as given, not copied, so later changes to them by the caller show
        /// through this object. Null arguments are accepted as they are.
        /// </summary>
        public SetTransactionOnLine(IList<TipoviPlacanjaOnLine> tipoviPlacanjaOnLine, 
                                    IList<UstedaPoKuponima> ustedaPoKuponima,
                                    IList<StavkeRacuna> stavkeRacuna,
                                    decimal bodovi)
        {
            this.TipoviPlacanjaOnLine = tipoviPlacanjaOnLine;
            this.UstedaPoKuponima = ustedaPoKuponima;
            this.StavkeRacuna = stavkeRacuna;
            this.Bodovi = bodovi;
        }

        public IList<TipoviPlacanjaOnLine> TipoviPlacanjaOnLine
        {
            get;
            private set;
        }
        public IList<UstedaPoKuponima> UstedaPoKuponima
        {
            get;
            private set;
        }
        public IList<StavkeRacuna> StavkeRacuna
        {
            get;
            private set;
        }
        /// <summary>
        /// Points earned by the purchase, fixed at construction.
        /// </summary>
        public decimal Bodovi
        {
            get;
            private set;
        }
        /// <summary>
        /// The only member settable after construction; it stays null until assigned.
        /// </summary>
        public string Card { get; set; }
    }
}
