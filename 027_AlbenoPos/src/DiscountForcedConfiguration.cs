/*
 * Stores one forced-discount configuration as plain settable properties: an id, two dates, two
 * flags, a decimal limit, a reason id with its name, an authorization flag and a list of
 * percentage entries. No property is validated or checked against another, so the two dates are
 * accepted in either order.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos
{
    internal class DiscountForcedConfiguration
    {
        int pk_Id;
        DateTime datum_Od;
        DateTime datum_Do;
        bool vaziZaArtikleNaAkciji;
        bool vaziZaAkcijskuCenu;
        decimal maxIznosPopustaStavke;
        int fk_razlog;
        string razlog_naziv;
        bool daliautorizacija;
        /// <summary>
        /// Starts as an empty list so readers can iterate without a null check, but the setter
        /// accepts any list, including null.
        /// </summary>
        List<DiscountForcedPercentageConfiguration> procentiPopusta;

        public DiscountForcedConfiguration()
        {
            procentiPopusta = new List<DiscountForcedPercentageConfiguration>();
        }

        public int Pk_Id
        {
            get { return pk_Id; }
            set { pk_Id = value; }
        }

        public DateTime Datum_Od
        {
            get { return datum_Od; }
            set { datum_Od = value; }
        }

        public DateTime Datum_Do
        {
            get { return datum_Do; }
            set { datum_Do = value; }
        }

        public bool VaziZaArtikleNaAkciji
        {
            get { return vaziZaArtikleNaAkciji; }
            set { vaziZaArtikleNaAkciji = value; }
        }

        public bool VaziZaAkcijskuCenu
        {
            get { return vaziZaAkcijskuCenu; }
            set { vaziZaAkcijskuCenu = value; }
        }

        public decimal MaxIznosPopustaStavke
        {
            get { return maxIznosPopustaStavke; }
            set { maxIznosPopustaStavke = value; }
        }

        public int Fk_Razlog
        {
            get { return fk_razlog; }
            set { fk_razlog = value; }
        }

        public string RazlogNaziv
        {
            get { return razlog_naziv; }
            set { razlog_naziv = value; }
        }

        public bool DaLiAutorizacija
        {
            get { return daliautorizacija; }
            set { daliautorizacija = value; }
        }

        /// <summary>
        /// The setter replaces the whole list reference; entries are not checked against this
        /// configuration's Pk_Id.
        /// </summary>
        public List<DiscountForcedPercentageConfiguration> ProcentiPopusta
        {
            get { return procentiPopusta; }
            set { procentiPopusta = value; }
        }
    }
}
