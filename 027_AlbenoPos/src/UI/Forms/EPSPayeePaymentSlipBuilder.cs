/*
 * Builds a payment slip from a scanned barcode. Some payee fields come from a default builder.
 * Build cuts fixed-position slices out of the barcode to get the account, the reference and the
 * amount. Any slice that fails leaves its field empty. IznosOriginal turns the amount string into
 * a decimal by treating its last two digits as the fraction. AppendString stores the raw barcode
 * on its own and does not call Build.
 */
using System;
namespace Albeno.Pos.UI.Forms
{
    class EPSPayeePaymentSlipBuilder : IPayeePaymentSlipBuilder
    {
        public string Iznos { get; set; }
        public string Naziv_primalac { get; set; }
        public string Ulica_i_broj_primalac { get; set; }
        public string Ptt_i_mesto_primalac { get; set; }
        public string Racun_ili_iban_primalac { get; set; }
        public string Model_primalac { get; set; }
        public string Poziv_na_broj_primalac { get; set; }
        public string Sifra_namene_primalac { get; set; }
        public string Opis_placanja_primalac { get; set; }
        public string BarCode { get; set; }

        /// <summary>
        /// Copies every payee field from the default builder except Racun_ili_iban_primalac,
        /// Poziv_na_broj_primalac and Iznos, which Build fills in.
        /// </summary>
        internal EPSPayeePaymentSlipBuilder(IPayeePaymentSlipBuilder defaultPaymentSlipBuilder)
        {
            Naziv_primalac = defaultPaymentSlipBuilder.Naziv_primalac;
            Ulica_i_broj_primalac = defaultPaymentSlipBuilder.Ulica_i_broj_primalac;
            Ptt_i_mesto_primalac = defaultPaymentSlipBuilder.Ptt_i_mesto_primalac;

            Sifra_namene_primalac = defaultPaymentSlipBuilder.Sifra_namene_primalac;
            Opis_placanja_primalac = defaultPaymentSlipBuilder.Opis_placanja_primalac;
            Model_primalac = defaultPaymentSlipBuilder.Model_primalac;
        }

        /// <summary>
        /// Parses Iznos as an int and divides by 100, so "00000012345" gives 123.45. An empty,
        /// non-numeric or null string gives 0, and so does an 11-digit value above int.MaxValue.
        /// </summary>
        public decimal IznosOriginal
        {
            get
            {
                string s = Iznos;
                decimal d = 0m;
                try
                {
                    d = ((decimal)int.Parse(s))/100;
                }
                catch
                {

                }

                return d;
            }
        }

        public bool FlagWarning { get; set; }

        public void Build(string barcode)
        {
            try
            {
                // Takes the first 11 characters and adds dashes at 3 and then at 10, which groups
                // them 3-6-2: "12345678901" becomes "123-456789-01". The second index counts the
                // first dash.
                Racun_ili_iban_primalac = barcode.Substring(0, 11);
                Racun_ili_iban_primalac = Racun_ili_iban_primalac.Insert(3, "-");
                Racun_ili_iban_primalac = Racun_ili_iban_primalac.Insert(10, "-");
            }
            catch { Racun_ili_iban_primalac = string.Empty; }

            try
            {
                // Takes 19 characters starting at index 11. The dashes split them 2-3-11-3, and
                // the last dash goes in relative to the new length. A barcode shorter than 30
                // characters throws, and the field is left empty.
                Poziv_na_broj_primalac = barcode.Substring(11, 19);

                Poziv_na_broj_primalac = Poziv_na_broj_primalac.Insert(2, "-");
                Poziv_na_broj_primalac = Poziv_na_broj_primalac.Insert(6, "-");
                Poziv_na_broj_primalac = Poziv_na_broj_primalac.Insert(Poziv_na_broj_primalac.Length - 3, "-");

            }
            catch { Poziv_na_broj_primalac = string.Empty; }

            try
            {
                // Needs at least 41 characters. The 11 amount digits are stored as text and only
                // parsed later by IznosOriginal.
                Iznos = barcode.Substring(30, 11);

            }
            catch { Iznos = string.Empty; }
        }

        public void AppendString(string x)
        {
            // Leading zeros are removed only when the input is exactly 42 characters long. Any
            // other length is stored unchanged.
            if(x.Length == 42)
            {
                this.BarCode = x.TrimStart(new char[] { '0' });
            }
            else
            {
                this.BarCode = x;
            }
        }
    }
}
