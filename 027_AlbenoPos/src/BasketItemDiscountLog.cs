/*
 * Stores one discount entry for a basket item as eight values, Fk_Artikal through AkcijskaCena.
 * Every setter is private, so only the constructor sets them and an entry never changes once made.
 * The loggers compute IznosPopusta as CenaCenovnik minus AkcijskaCena before passing it in.
 */
using Albeno.Pos.StartLife;

namespace Albeno.Pos
{
    class BasketItemDiscountLog
    {
        /// <summary>
        /// Takes the values in property order with no checks; zero or negative amounts are stored
        /// as given.
        /// </summary>
        internal BasketItemDiscountLog(int _fk_Artikal, long _fk_Akcija, int _tipAkcije, decimal _kolicina_Izlaz, decimal _cenaCenovnik, decimal _iznosPopusta, decimal _procenatPopusta, decimal _akcijskaCena)
        {
            Fk_Artikal = _fk_Artikal;
            Fk_Akcija = _fk_Akcija;
            TipAkcije = _tipAkcije;
            Kolicina_Izlaz = _kolicina_Izlaz;
            CenaCenovnik = _cenaCenovnik;
            IznosPopusta = _iznosPopusta;
            ProcenatPopusta = _procenatPopusta;
            AkcijskaCena = _akcijskaCena;
        }

        internal int Fk_Artikal { get; private set; }
        internal long Fk_Akcija { get; private set; }
        internal int TipAkcije { get; private set; }
        internal decimal Kolicina_Izlaz { get; private set; }
        internal decimal CenaCenovnik { get; private set; }
        internal decimal IznosPopusta { get; private set; }
        internal decimal ProcenatPopusta { get; private set; }
        internal decimal AkcijskaCena { get; private set; }
    }
}
