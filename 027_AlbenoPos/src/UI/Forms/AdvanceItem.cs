using System;
using System.Collections;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// One item line of an advance document, as the server's advance-items procedures return it
    /// (columns 1 to 8), for fiscalising the advance (AdvanceFiscals).
    /// </summary>
    internal class AdvanceItem
    {
        private readonly int ptr;
        private readonly string sifra;
        private readonly string naziv;
        private readonly string jme;
        private readonly decimal kolicina;
        private readonly decimal cena;
        private readonly string pdvLabel;
        private readonly string pdv;

        public AdvanceItem(int ptr, string sifra, string naziv, string jme, decimal kolicina, decimal cena, string pdvLabel, string pdv)
        {
            this.ptr = ptr;
            this.sifra = sifra;
            this.naziv = naziv;
            this.jme = jme;
            this.kolicina = kolicina;
            this.cena = cena;
            this.pdvLabel = pdvLabel;
            this.pdv = pdv;
        }

        public int Ptr { get { return ptr; } }
        public string Sifra { get { return sifra; } }
        public string Naziv { get { return naziv; } }
        public string Jme { get { return jme; } }
        public decimal Kolicina { get { return kolicina; } }
        public decimal Cena { get { return cena; } }
        public string PdvLabel { get { return pdvLabel; } }
        public string Pdv { get { return pdv; } }
    }

    internal class AdvanceItemCollection : CollectionBase
    {
        public int Add(AdvanceItem item)
        {
            return List.Add(item);
        }

        public AdvanceItem this[int index]
        {
            get { return (AdvanceItem)List[index]; }
        }
    }
}
