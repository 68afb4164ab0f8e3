/*
 * Holds a session identifier string, ZID, alongside five separate parts (OznakaFirme,
 * OznakaLokacije, OznakaKase, DatumTransakcije, RedniBrojSesije); all are read-only after
 * construction. The receipt builder uses only ZID itself, slicing it into fixed groups and
 * stripping a prefix from it, so ZID must carry the full identifier.
 */
namespace Albeno.Pos.UI.Forms
{
    internal class HUB3ZID
    {
        // Fields
        private string datumTransakcije;
        private string oznakaFirme;
        private string oznakaKase;
        private string oznakaLokacije;
        private string redniBrojSesije;
        private string zid;

        // Methods
        internal HUB3ZID()
        {
            // Sets all six fields to the empty string.
            this.zid = string.Empty;
            this.redniBrojSesije = string.Empty;
            this.datumTransakcije = string.Empty;
            this.oznakaKase = string.Empty;
            this.oznakaLokacije = string.Empty;
            this.oznakaFirme = string.Empty;
        }

        /// <summary>
        /// Stores each argument as given with no checks, so the parts need not match what ZID
        /// contains, and null values are kept as null.
        /// </summary>
        internal HUB3ZID(string _oznakaFirme, string _oznakaLokacije, string _oznakaKase, string _datumTransakcije, string _redniBrojSesije, string _ZID)
        {
            this.oznakaFirme = _oznakaFirme;
            this.oznakaLokacije = _oznakaLokacije;
            this.oznakaKase = _oznakaKase;
            this.datumTransakcije = _datumTransakcije;
            this.redniBrojSesije = _redniBrojSesije;
            this.zid = _ZID;
        }

        // Properties
        public string DatumTransakcije
        {
            get
            {
                return this.datumTransakcije;
            }
        }

        public string OznakaFirme
        {
            get
            {
                return this.oznakaFirme;
            }
        }

        public string OznakaKase
        {
            get
            {
                return this.oznakaKase;
            }
        }

        public string OznakaLokacije
        {
            get
            {
                return this.oznakaLokacije;
            }
        }

        public string RedniBrojSesije
        {
            get
            {
                return this.redniBrojSesije;
            }
        }

        public string ZID
        {
            get
            {
                return this.zid;
            }
        }
    }
}
