/*
 * Builds a payment slip whose reference number is worked out from the barcode and whose amount is
 * fixed. ParsePozivNaBroj moves the last four characters to the front and puts a check number in
 * front of the result. The payee fields are copied from a default builder.
 */
using System;
namespace Albeno.Pos.UI.Forms
{
    class JkpInformatikaPayeePaymentSlipBuilder : IPayeePaymentSlipBuilder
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

        internal JkpInformatikaPayeePaymentSlipBuilder(IPayeePaymentSlipBuilder defaultPaymentSlipBuilder)
        {
            Naziv_primalac = defaultPaymentSlipBuilder.Naziv_primalac;
            Ulica_i_broj_primalac = defaultPaymentSlipBuilder.Ulica_i_broj_primalac;
            Ptt_i_mesto_primalac = defaultPaymentSlipBuilder.Ptt_i_mesto_primalac;
            Racun_ili_iban_primalac = defaultPaymentSlipBuilder.Racun_ili_iban_primalac;
            Sifra_namene_primalac = defaultPaymentSlipBuilder.Sifra_namene_primalac;
            Opis_placanja_primalac = defaultPaymentSlipBuilder.Opis_placanja_primalac;
            Model_primalac = defaultPaymentSlipBuilder.Model_primalac;
        }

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
                Poziv_na_broj_primalac = ParsePozivNaBroj(barcode);
            }
            catch { Poziv_na_broj_primalac = string.Empty; }

            try
            {
                // The amount is always the text "100", so IznosOriginal gives 1.00 whatever the
                // barcode holds.
                Iznos = "100";
            }
            catch { Iznos = string.Empty; }
        }

        /// <summary>
        /// Splits the trimmed barcode into its last two characters, the two before them, and the
        /// rest. It joins them in that order and prefixes a check value computed from the joined
        /// digits.
        /// </summary>
        string ParsePozivNaBroj(string bc)
        {
            string PnB = string.Empty;

            // A trimmed barcode of fewer than 4 characters throws here. Build catches it and
            // leaves the reference empty.
            string SifraRadnik = bc.Trim().Substring(bc.Trim().Length - 2, 2);
            string RedBroj = bc.Trim().Substring(bc.Trim().Length - 4, 2);
            string InoviceNumber = bc.Trim().Substring(0, bc.Trim().Length - 4);

            decimal hu = 0;
            string digits = SifraRadnik.Trim() + RedBroj.Trim() + InoviceNumber.Trim();
            try
            {
                // If the joined text is not a valid Int64, the digits are replaced by "0" and the
                // result is "98-0".
                hu = (decimal)Convert.ToInt64(digits);
            }
            catch
            {
                hu = 0;
                digits = "0";
            }

            int kont = 0;
            try
            {
                // Computes 98 minus the remainder of hu*100 divided by 97, using decimal
                // arithmetic. Example: "123456" gives digits "563412", 56341200 mod 97 is 11, so
                // kont is 87 and the result is "87-563412".
                kont = Convert.ToInt32((decimal)98 - System.Math.Round((hu * 100 / 97 - Math.Floor(hu * 100 / 97)) * 97));
            }
            catch
            {
            }

            string konts = string.Empty;
            try
            {
                konts = Convert.ToInt32(kont).ToString();
            }
            catch
            {
            }

            // A kont below 10 is written as a single digit with no leading zero.
            PnB = konts + "-" + digits;

            return PnB;
        }

        public void AppendString(string x)
        {
            this.BarCode = x;
        }
    }
}
