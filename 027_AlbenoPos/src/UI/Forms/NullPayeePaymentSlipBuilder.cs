/*
 * A builder that holds plain settable payee fields. Its Build and AppendString do nothing. Its
 * fields are never filled from a barcode, so callers get whatever was assigned to them directly.
 */
namespace Albeno.Pos.UI.Forms
{
    class NullPayeePaymentSlipBuilder : IPayeePaymentSlipBuilder
    {
        public string Iznos
        {
            get;
            set;
        }

        public string Naziv_primalac
        {
            get;
            set;
        }

        public string Ulica_i_broj_primalac
        {
            get;
            set;
        }

        public string Ptt_i_mesto_primalac
        {
            get;
            set;
        }

        public string Racun_ili_iban_primalac
        {
            get;
            set;
        }

        public string Model_primalac
        {
            get;
            set;
        }

        public string Poziv_na_broj_primalac
        {
            get;
            set;
        }

        public string Sifra_namene_primalac
        {
            get;
            set;
        }

        public string Opis_placanja_primalac
        {
            get;
            set;
        }

        public string BarCode { get; set; }

        /// <summary>
        /// Parses Iznos as an int and divides by 100. Because Build never sets Iznos, this returns
        /// 0 unless a caller has assigned numeric text.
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

        /// <summary>
        /// Does nothing, so the fields and FlagWarning keep whatever values they already had.
        /// </summary>
        public void Build(string barcode)
        {
        }

        /// <summary>
        /// Ignores its input, so BarCode is never set by this method.
        /// </summary>
        public void AppendString(string x)
        {
        }
    }
}
