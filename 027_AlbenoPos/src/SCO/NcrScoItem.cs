/*
 * Mutable record of one receipt line as seen by the self-checkout side: bar code, integer price,
 * decimal quantity, line number and a voided flag. NcrScoItemCollection finds lines by the line
 * number and changes quantity and the voided flag through the setters.
 */
namespace Albeno.Pos.SCO
{
    /// <summary>
    /// NcrScoItem
    /// </summary>
    class NcrScoItem
    {
        private string barkod;
        private int cena;
        private decimal kolicina;
        private int redniBroj;
        private bool voided;

        internal NcrScoItem()
        {
            // Reseter sets the four data fields to empty or zero. voided keeps its default of
            // false.
            Reseter();
        }

        /// <summary>
        /// voided is not assigned here, so a new line always starts not voided.
        /// </summary>
        internal NcrScoItem(string _barkod, int _cena, decimal _kolicina, int _redniBroj)
        {
            barkod = _barkod;
            cena = _cena;
            kolicina = _kolicina;
            redniBroj = _redniBroj;
        }

        private void Reseter()
        {
            barkod = string.Empty;
            cena = 0;
            kolicina = 0;
            redniBroj = 0;
        }

        internal string BARKOD
        {
            get { return barkod; }
            set { barkod = value; }
        }
        internal int CENA
        {
            get { return cena; }
            set { cena = value; }
        }
        internal decimal KOLICINA
        {
            get { return kolicina; }
            set { kolicina = value; }
        }
        internal int REDNIBROJ
        {
            get { return redniBroj; }
            set { redniBroj = value; }
        }
        internal bool VOIDED
        {
            get { return voided; }
            set { voided = value; }
        }
    }
}
