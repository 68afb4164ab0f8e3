/*
 * Builds a payment slip from a barcode. Payee fields are copied from a default builder. Build
 * reads a 15-character reference from index 10, with a dash after the second character, and then
 * the 11-digit amount that follows. Each slice is guarded separately, and a failure leaves that
 * field empty.
 */
namespace Albeno.Pos.UI.Forms
{
    class PttNetPayeePaymentSlipBuilder : IPayeePaymentSlipBuilder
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

        internal PttNetPayeePaymentSlipBuilder(IPayeePaymentSlipBuilder defaultPaymentSlipBuilder)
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
        /// Parses Iznos as an int and divides by 100, so "00000012345" gives 123.45. Text that is
        /// empty, non-numeric or above int.MaxValue gives 0.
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
                // A barcode shorter than 25 characters throws here, and the reference is left
                // empty. The amount parse below still runs on its own.
                Poziv_na_broj_primalac = barcode.Substring(10, 15);
                Poziv_na_broj_primalac = Poziv_na_broj_primalac.Insert(2, "-");
            }
            catch { Poziv_na_broj_primalac = string.Empty; }

            try
            {
                // Needs at least 36 characters. The slice starts right after the 15-character
                // reference that begins at index 10.
                Iznos = barcode.Substring(25, 11);
            }
            catch { Iznos = string.Empty; }
        }

        public void AppendString(string x)
        {
            this.BarCode = x;
        }
    }
}
