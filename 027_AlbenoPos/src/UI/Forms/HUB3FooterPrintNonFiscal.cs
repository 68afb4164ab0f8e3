namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// What the host booked for an authorized session (reference mark, order count, amount), printed
    /// at the foot and head of the bill-payment slip (HUB3NonFiscalBuilder).
    /// </summary>
    internal class HUB3FooterPrintNonFiscal
    {
        // Fields
        private string referentMarker;
        private int brojKomada;
        private decimal iznosNaloga;

        // Methods
        public HUB3FooterPrintNonFiscal(string _referentMarker, int _brojKomada, decimal _iznosNaloga)
        {
            this.referentMarker = _referentMarker;
            this.brojKomada = _brojKomada;
            this.iznosNaloga = _iznosNaloga;
        }

        // Properties
        public string ReferentMarker
        {
            get
            {
                return this.referentMarker;
            }
        }

        public int BrojKomada
        {
            get
            {
                return this.brojKomada;
            }
        }

        public decimal IznosNaloga
        {
            get
            {
                return this.iznosNaloga;
            }
        }
    }
}
