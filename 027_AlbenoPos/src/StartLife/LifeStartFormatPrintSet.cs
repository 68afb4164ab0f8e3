/*
 * Lays out the result of a set-points call as fixed-width printout lines. Unlike the lookup
 * printout, it takes the card number from the response itself. It also adds the calculated or
 * reversed amount, a refund banner for negative amounts, a block with the partial-calculation
 * amounts, and a service-unavailable block for the Error status.
 */
using System;
using System.Collections.Specialized;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Formats;

namespace Albeno.Pos.StartLife
{
    public class LifeStartFormatPrintSet : IStringCollectionFormatPrint
    {
        private const string LifeStartPregledHeader = "LIFE START - PREGLED";
        private const string LifeStartLabelBrojKartice = "Broj kartice";
        private const string LifeStartLabelNemaPodataka = "NEMA PODATAKA";
        private const string LifeStartLabelMaximalniIznos = "Maksimalni iznos za uplatu osiguranja";
        private const string LifeStartLabelObracunatiIznos = "Obracunati iznos";
        private const string LifeStartLabelBrojGodinaOsiguranja = "Broj godina osiguranja";
        private const string LifeStartLabelStatusKartice = "Status kartice";
        private const string LifeStartLabelAktivnaKartica = "KARTICA AKTIVNA";
        private const string LifeStartLabelNijeAktivnaKartica = "KARTICA NIJE AKTIVNA";
        private const string LifeStartLabelVratitiIznos = "KUPCU VRATITI IZNOS";
        private const string LifeStartLabelVraceniIznos = "Stornirani iznos";
        private StringCollectionFormats format;
        private int width;
        private LifeStartResponse results;
        private string buffer;

        internal LifeStartFormatPrintSet(LifeStartResponse results, int width)
        {
            this.width = width;
            format = new StringCollectionFormats(width);
            this.results = results;
            // With a null response, the card number line is centered empty text rather than null.
            buffer = results == null ? string.Empty : results.CodeNo;
        }

        public StringCollection Print()
        {
            var sc = new StringCollection();

            sc.Add(new string('-', width));
            sc.Add(format.Center(LifeStartPregledHeader));
            sc.Add(new string('-', width));
            sc.Add(format.FormatLine("Stampano:", DateTime.Now.ToString()));
            sc.Add(new string(' ', width));
            sc.Add(format.Center(LifeStartLabelBrojKartice.ToUpper()));
            sc.Add(format.Center(buffer));
            sc.Add(new string(' ', width));

            if (results == null)
            {
                sc.Add(new string('*', width));
                sc.Add(format.Center(LifeStartLabelNemaPodataka));
                sc.Add(new string('*', width));
                return sc;
            }

            // A negative LifeAmount marks a reversal: a banner is printed and the amount label
            // switches from calculated to reversed. For example, LifeAmount -200 prints the
            // banner, and the amount line keeps its minus sign.
            if (results.LifeAmount < 0m)
            {
                sc.Add(new string(' ', width));
                sc.Add(new string('*', width));
                sc.Add(format.Center("POVRACAJ"));
                sc.Add(new string('*', width));
                sc.Add(new string(' ', width));
            }

            sc.Add(format.FormatLine((results.LifeAmount < 0m ? LifeStartLabelVraceniIznos :  LifeStartLabelObracunatiIznos) + ":", results.LifeAmount.ToString("N2", Digits.LocalFull)));
            // Cutting the label at 16 characters gives "Maksimalni iznos:".
            sc.Add(format.FormatLine(LifeStartLabelMaximalniIznos.Substring(0,16) + ":", results.AmountMax.ToString("N2", Digits.LocalFull)));
            sc.Add(format.FormatLine("Broj godina osiguranja:", results.YearsInsurance.ToString("N0", Digits.LocalFull)));
            sc.Add(new string('=', width));
            sc.Add(format.Center(LifeStartLabelStatusKartice));
            sc.Add(format.Center(results.Active ? LifeStartLabelAktivnaKartica : LifeStartLabelNijeAktivnaKartica));
            sc.Add(new string('=', width));

            // The partial block lists only the amounts that apply. A positive WarningLifeAmount is
            // shown as the calculated amount, and a negative WarningroundAmount is shown as its
            // absolute value, the amount to return.
            if (results.LifeStartStatus == ApiResponseStatusType.OkPartial)
            {
                sc.Add(new string('*', width));
                sc.Add(format.Center("DELIMICNO OBRACUNATO"));
                sc.Add(new string('-', width));

                if (results.WarningLifeAmount > 0m)
                {
                    sc.Add(format.FormatLine("Obracunati iznos:", Math.Abs(results.WarningLifeAmount).ToString("N2", Digits.LocalFull)));
                }

                if (results.WarningroundAmount < 0m)
                {
                    sc.Add(format.FormatLine("KUPCU VRATITI IZNOS:", Math.Abs(results.WarningroundAmount).ToString("N2", Digits.LocalFull)));
                }

                sc.Add(new string('*', width));
            }

            // Error is also the default status of LifeStartResponse, so the fallback response from
            // a failed conversion prints this block too.
            if (results.LifeStartStatus == ApiResponseStatusType.Error)
            {
                sc.Add(new string(' ', width));
                sc.Add(new string('-', width));
                sc.Add(format.Center("SERVIS START LIFE NEDOSTUPAN"));
                sc.Add(new string('-', width));
                sc.Add(new string(' ', width));
            }

            return sc;
        }
    }
}
