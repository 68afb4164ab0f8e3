/*
 * Builds a payment slip from a barcode. The reference comes from a 14-character slice with dashes,
 * and the amount is 11 digits. FlagWarning is raised when the second character is anything other
 * than "6". All payee fields are copied from a default builder.
 */
namespace Albeno.Pos.UI.Forms
{
    class TelenorPayeePaymentSlipBuilder : IPayeePaymentSlipBuilder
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

        internal TelenorPayeePaymentSlipBuilder(IPayeePaymentSlipBuilder defaultPaymentSlipBuilder)
        {
            Naziv_primalac = defaultPaymentSlipBuilder.Naziv_primalac;
            Ulica_i_broj_primalac = defaultPaymentSlipBuilder.Ulica_i_broj_primalac;
            Ptt_i_mesto_primalac = defaultPaymentSlipBuilder.Ptt_i_mesto_primalac;
            Racun_ili_iban_primalac = defaultPaymentSlipBuilder.Racun_ili_iban_primalac;
            Sifra_namene_primalac = defaultPaymentSlipBuilder.Sifra_namene_primalac;
            Opis_placanja_primalac = defaultPaymentSlipBuilder.Opis_placanja_primalac;
            Model_primalac = defaultPaymentSlipBuilder.Model_primalac;
        }

        /// <summary>
        /// Parses Iznos as an int and divides by 100. An empty or non-numeric amount, or one above
        /// int.MaxValue, gives 0.
        /// </summary>
        public decimal IznosOriginal
        {
            get
            {
                string s = Iznos;
                decimal d = 0m;
                try
                {
                    d = ((decimal)int.Parse(s)) / 100;
                }
                catch
                {

                }

                return d;
            }
        }

        public bool FlagWarning { get;set; }

        public void Build(string barcode)
        {
            try
            {
                // Groups 14 characters from index 9 as 2-8-4. The second insert index counts the
                // first dash, so "12345678901234" becomes "12-34567890-1234".
                Poziv_na_broj_primalac = barcode.Substring(9, 14);
                Poziv_na_broj_primalac = Poziv_na_broj_primalac.Insert(2, "-");
                Poziv_na_broj_primalac = Poziv_na_broj_primalac.Insert(11, "-");
            }
            catch { Poziv_na_broj_primalac = string.Empty; }

            try
            {
                // Needs at least 34 characters. The slice starts right after the reference.
                Iznos = barcode.Substring(23, 11);
            }
            catch { Iznos = string.Empty; }

            try
            {
                // Raises the flag for any second character other than "6". A barcode shorter than
                // 2 characters throws, which is caught, and the flag is left as it was.
                if(barcode.Substring(1, 1) != "6")
                {
                    FlagWarning = true;
                }
            }
            catch
            {
            }
        }

        public void AppendString(string x)
        {
            this.BarCode = x;
        }
    }
}
