/*
 * Builds a payment slip from a barcode. The payee name, address, account and other fixed fields
 * are copied from a default builder. Build makes the reference number by padding and dashing the
 * first 16 characters, and it reads a 7-digit amount after them. Any slice that fails leaves that
 * field empty.
 */
namespace Albeno.Pos.UI.Forms
{
    class InfostanPayeePaymentSlipBuilder : IPayeePaymentSlipBuilder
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

        internal InfostanPayeePaymentSlipBuilder(IPayeePaymentSlipBuilder defaultPaymentSlipBuilder)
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
        /// Parses Iznos as an int and divides by 100, so a 7-digit "0012345" gives 123.45. Empty or
        /// non-numeric text gives 0.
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

        public bool FlagWarning { get; set; }

        public void Build(string barcode)
        {
            try
            {
                // Trace for "1234567890123456": a '0' at index 9 gives "12345678900123456", the
                // added "1" gives "123456789001234561", and the dashes give
                // "123456789001-23456-1". The last dash goes in before the final character.
                Poziv_na_broj_primalac = barcode.Substring(0, 16);

                Poziv_na_broj_primalac = Poziv_na_broj_primalac.Insert(9, "0");
                Poziv_na_broj_primalac = Poziv_na_broj_primalac + "1";

                Poziv_na_broj_primalac = Poziv_na_broj_primalac.Insert(12, "-");
                Poziv_na_broj_primalac = Poziv_na_broj_primalac.Insert(Poziv_na_broj_primalac.Length - 1, "-");

            }
            catch { Poziv_na_broj_primalac = string.Empty; }

            try
            {
                // Needs a barcode of at least 23 characters. A shorter one leaves Iznos empty, so
                // IznosOriginal returns 0.
                Iznos = barcode.Substring(16, 7);
            }
            catch { Iznos = string.Empty; }
        }

        public void AppendString(string x)
        {
            this.BarCode = x;
        }
    }
}
