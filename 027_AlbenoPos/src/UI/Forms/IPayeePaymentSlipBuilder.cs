/*
 * Builds a payment slip from a barcode and lets callers append text. Fields such as Iznos and
 * Naziv_primalac are settable strings, while IznosOriginal is a read-only decimal and FlagWarning
 * is a settable flag.
 */
namespace Albeno.Pos.UI.Forms
{
    internal interface IPayeePaymentSlipBuilder
    { 
        void Build(string barcode);
        void AppendString(string x);

        string Iznos { get;set; }
        decimal IznosOriginal { get; }
        string Naziv_primalac { get; set; }
        string Ulica_i_broj_primalac { get; set; }
        string Ptt_i_mesto_primalac { get; set; }
        string Racun_ili_iban_primalac { get; set; }
        string Model_primalac { get; set; }
        string Poziv_na_broj_primalac { get; set; }
        string Sifra_namene_primalac { get; set; }
        string Opis_placanja_primalac { get; set; }
        string BarCode { get; set; }
        bool FlagWarning { get; set; }
    }
}
