/*
 * Carries one receipt row for printing: ten values, integer keys and decimal amounts, are set by
 * the constructor and then only read through getters named after them.
 */
namespace Albeno.Pos
{
    /// <summary>
    /// Clas used by explicitly called popup print forms
    /// </summary>
    class DocumentReceiptItem
    {
        /// <summary>
        /// Private backing values; in the shown members only the constructor writes them.
        /// </summary>
        private int pk_id;
        private int fk_artikal;
        private decimal kolicina;
        private decimal prodajnacena;
        private int fk_poreskastopa;
        private int sifraPS;
        private decimal prPorez;
        private decimal prPorStopa;
        private decimal cenaBezPopusta;
        private int fk_artikalEan;

        /// <summary>
        /// Stores each argument as passed, with no checks or rounding; the ten parameters must come
        /// in this exact order, since swapping two of the same type, such as two decimals, still
        /// compiles and is kept as given.
        /// </summary>
        internal DocumentReceiptItem(int pk_id, int fk_artikal, decimal kolicina, decimal prodajnacena, int fk_poreskastopa, int sifraPS, decimal prPorez, decimal prPorStopa, decimal cenaBezPopusta, int fk_artikalEan)
        {
            this.pk_id = pk_id;
            this.fk_artikal = fk_artikal;
            this.kolicina = kolicina;
            this.prodajnacena = prodajnacena;
            this.fk_poreskastopa = fk_poreskastopa;
            this.sifraPS = sifraPS;
            this.prPorez = prPorez;
            this.prPorStopa = prPorStopa;
            this.cenaBezPopusta = cenaBezPopusta;
            this.fk_artikalEan = fk_artikalEan;
        }

        internal int Pk_id
        {
            get { return pk_id; }
        }

        internal int Fk_artikal
        {
            get { return fk_artikal; }
        }

        internal decimal Kolicina
        {
            get { return kolicina; }
        }

        internal decimal Prodajnacena
        {
            get { return prodajnacena; }
        }

        internal int Fk_poreskastopa
        {
            get { return fk_poreskastopa; }
        }

        internal int SifraPS
        {
            get { return sifraPS; }
        }

        internal decimal PrPorez
        {
            get { return prPorez; }
        }

        internal decimal PrPorStopa
        {
            get { return prPorStopa; }
        }

        internal decimal CenaBezPopusta
        {
            get { return cenaBezPopusta; }
        }

        internal int Fk_artikalEan
        {
            get { return fk_artikalEan; }
        }
    }
}
