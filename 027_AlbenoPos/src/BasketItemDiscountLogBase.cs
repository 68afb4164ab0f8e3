/*
 * Logs a fixed set of discount values onto basket items. The constructor captures eight values,
 * and each DiscountLog call appends a new BasketItemDiscountLog built from them to the item's
 * list.
 */
using Albeno.Pos.StartLife;

namespace Albeno.Pos
{
    class BasketItemDiscountLogBase : IBasketItemDiscountLog
    {
        private readonly int _fk_Artikal;
        private readonly long _fk_Akcija;
        private readonly int _tipAkcije;
        private readonly decimal _kolicina_Izlaz;
        private readonly decimal _cenaCenovnik;
        private readonly decimal _iznosPopusta;
        private readonly decimal _procenatPopusta;
        private readonly decimal _akcijskaCena;

        internal BasketItemDiscountLogBase(int fkArtikal, long fkAkcija, int tipAkcije, decimal kolicinaIzlaz, decimal cenaCenovnik, decimal iznosPopusta, decimal procenatPopusta, decimal akcijskaCena)
        {
            _fk_Artikal = fkArtikal;
            _fk_Akcija = fkAkcija;
            _tipAkcije = tipAkcije;
            _kolicina_Izlaz = kolicinaIzlaz;
            _cenaCenovnik = cenaCenovnik;
            _iznosPopusta = iznosPopusta;
            _procenatPopusta = procenatPopusta;
            _akcijskaCena = akcijskaCena;
        }

        /// <summary>
        /// Appends rather than replaces, so calling it twice for one item gives two identical
        /// entries; a null item throws.
        /// </summary>
        public void DiscountLog(Basket.Item item)
        {
            item.BasketItemDiscountLog.Add(new BasketItemDiscountLog(_fk_Artikal, _fk_Akcija, _tipAkcije, _kolicina_Izlaz, _cenaCenovnik, _iznosPopusta, _procenatPopusta, _akcijskaCena));
        }
    }
}
