/*
 * Appends a fixed, centered notice of six text lines and two blank lines to a non-fiscal slip
 * report, using the injected formatLiner. Paper wider than 40 characters gets the wide layout.
 * Paper of 40 or less gets the same notice broken into shorter lines. Each blank line is
 * papertWidth spaces.
 */
using Albeno.Pos.ProfitApp;

namespace Albeno.Pos.ApiComponent
{
    internal class SuperCardSetTransactionAnnualMne : ICustomNonFiscalSlipTextInsert
    {
        internal readonly int papertWidth;
        private readonly IFormatLiner formatLiner;

        internal SuperCardSetTransactionAnnualMne(IFormatLiner formatLiner, int papertWidth)
        {
            this.formatLiner = formatLiner;
            this.papertWidth = papertWidth;
        }

        /// <summary>
        /// The report is passed by ref but only added to, never replaced, so the caller's
        /// collection grows in place. A null report throws on the first Add.
        /// </summary>
        public void PrepareNonFiscalReport(ref System.Collections.Specialized.StringCollection report)
        {
            // Wide-layout lines reach 38 characters, for example the first one. Narrow-layout
            // lines are at most 31, so the narrow set still centers on paper of 31 or more.
            if (papertWidth > 40)
            {
                report.Add(formatLiner.Center("RASPOLOZIVI IZNOS I TRANSAKCIJE MOZETE"));
                report.Add(formatLiner.Center("PROVJERITI NA VELSAREN"));
                report.Add(formatLiner.Center("MOBILNOJ APLIKACIJI."));
                report.Add(new string(' ', papertWidth));
                report.Add(formatLiner.Center("LINK ZA PREUZIMANJE MOBILNE APLIKACIJE"));
                report.Add(formatLiner.Center("MOZETE PRONACI NA"));
                report.Add(formatLiner.Center("VELSAREN WEB SAJTU:"));
                report.Add(new string(' ', papertWidth));

                return;
            }

            report.Add(formatLiner.Center("RASPOLOZIVI IZNOS I TRANSAKCIJE"));
            report.Add(formatLiner.Center("MOZETE PROVJERITI NA SUPER"));
            report.Add(formatLiner.Center("KARTICA MOBILNOJ APLIKACIJI."));
            report.Add(new string(' ', papertWidth));
            report.Add(formatLiner.Center("LINK ZA PREUZIMANJE MOBILNE"));
            report.Add(formatLiner.Center("APLIKACIJE MOZETE PRONACI NA"));
            report.Add(formatLiner.Center("VELSAREN WEB SAJTU:"));
            report.Add(new string(' ', papertWidth));
        }
    }
}
