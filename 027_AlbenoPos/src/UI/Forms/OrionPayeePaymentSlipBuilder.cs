/*
 * Builds a payment slip from a barcode. The reference and amount are read from fixed positions,
 * and a warning flag is raised from one character. The payee fields, including the account, are
 * copied from a default builder. Each slice is guarded on its own, so a failed one leaves only its
 * own field empty.
 */
namespace Albeno.Pos.UI.Forms
{
    class OrionPayeePaymentSlipBuilder : IPayeePaymentSlipBuilder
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

        internal OrionPayeePaymentSlipBuilder(IPayeePaymentSlipBuilder defaultPaymentSlipBuilder)
        {
            Naziv_primalac = defaultPaymentSlipBuilder.Naziv_primalac;
            Ulica_i_broj_primalac = defaultPaymentSlipBuilder.Ulica_i_broj_primalac;
            Racun_ili_iban_primalac = defaultPaymentSlipBuilder.Racun_ili_iban_primalac;
            Ptt_i_mesto_primalac = defaultPaymentSlipBuilder.Ptt_i_mesto_primalac;
            Sifra_namene_primalac = defaultPaymentSlipBuilder.Sifra_namene_primalac;
            Opis_placanja_primalac = defaultPaymentSlipBuilder.Opis_placanja_primalac;
            Model_primalac = defaultPaymentSlipBuilder.Model_primalac;
        }

        /// <summary>
        /// Parses Iznos as an int and divides by 100. An 11-digit value above int.MaxValue, or
        /// non-numeric text, gives 0.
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
                // Takes 15 characters from index 8 and puts a dash after the first two, so
                // "123456789012345" becomes "12-3456789012345".
                Poziv_na_broj_primalac = barcode.Substring(8, 15);
                Poziv_na_broj_primalac = Poziv_na_broj_primalac.Insert(2, "-");
            }
            catch { Poziv_na_broj_primalac = string.Empty; }

            try
            {
                // Needs at least 34 characters. The amount follows straight after the reference
                // slice.
                Iznos = barcode.Substring(23, 11);
            }
            catch { Iznos = string.Empty; }

            try
            {
                // Sets FlagWarning when the second character is "6". Build never sets it back to
                // false, so once raised it stays true for later calls on the same instance.
                if (barcode.Substring(1, 1) == "6")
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
