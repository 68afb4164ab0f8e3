/*
 * Lays out a card overview as fixed-width lines for a non-fiscal printout. Print first writes a
 * header with the print time and the card number. With no response it then adds a "no data" box;
 * otherwise it adds the maximum amount, the insurance years and the card status, framed by
 * separator rows.
 */
using System;
using System.Collections.Specialized;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Formats;

namespace Albeno.Pos.StartLife
{
    public class LifeStartFormatPrintGet : IStringCollectionFormatPrint
    {
        private const string LifeStartPregledHeader = "LIFE START - PREGLED";
        private const string LifeStartLabelBrojKartice = "Broj kartice";
        private const string LifeStartLabelNemaPodataka = "NEMA PODATAKA";
        private const string LifeStartLabelMaximalniIznos = "Maksimalni iznos za uplatu osiguranja";
        private const string LifeStartLabelBrojGodinaOsiguranja = "Broj godina osiguranja";
        private const string LifeStartLabelStatusKartice = "Status kartice";
        private const string LifeStartLabelAktivnaKartica = "KARTICA AKTIVNA";
        private const string LifeStartLabelNijeAktivnaKartica = "KARTICA NIJE AKTIVNA";
        private StringCollectionFormats format;
        private int width;
        private LifeStartResponse results;
        private string buffer;

        /// <summary>
        /// buffer is the card number printed under the header. width sets the separator length and
        /// the width the formatter uses for centering and two-column lines.
        /// </summary>
        internal LifeStartFormatPrintGet(LifeStartResponse results, string buffer, int width)
        {
            this.width = width;
            format = new StringCollectionFormats(width);
            this.results = results;
            this.buffer = buffer;
        }

        public StringCollection Print()
        {
            var sc = new StringCollection();

            sc.Add(new string('-', width));
            sc.Add(format.Center(LifeStartPregledHeader));
            sc.Add(new string('-', width));
            // DateTime.Now.ToString() uses the current culture, so the print time follows the
            // machine's settings.
            sc.Add(format.FormatLine("Stampano:", DateTime.Now.ToString()));
            sc.Add(new string(' ', width));
            sc.Add(format.Center(LifeStartLabelBrojKartice.ToUpper()));
            sc.Add(format.Center(buffer));
            sc.Add(new string(' ', width));

            // A null response still prints the header and card number, so the slip shows which
            // card had no data.
            if (results == null)
            {
                sc.Add(new string('*', width));
                sc.Add(format.Center(LifeStartLabelNemaPodataka));
                sc.Add(new string('*', width));
                return sc;
            }
            
            // Only the first 16 characters of the label are kept, giving "Maksimalni iznos:" next
            // to the value.
            sc.Add(format.FormatLine(LifeStartLabelMaximalniIznos.Substring(0,16) + ":", results.AmountMax.ToString("N2", Digits.LocalFull)));
            sc.Add(format.FormatLine("Broj godina osiguranja:", results.YearsInsurance.ToString("N0", Digits.LocalFull)));
            sc.Add(new string('=', width));
            sc.Add(format.Center(LifeStartLabelStatusKartice));
            sc.Add(format.Center(results.Active ? LifeStartLabelAktivnaKartica : LifeStartLabelNijeAktivnaKartica));
            sc.Add(new string('=', width));

            return sc;
        }
    }
}
