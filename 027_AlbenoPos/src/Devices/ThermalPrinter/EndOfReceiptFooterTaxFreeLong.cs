using System.Collections.Specialized;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// Class used when designing receipt footer(end of receipt text) for tax free receipts on fiscalization printers 40 or more characters wide.
    /// </summary>
    internal class EndOfReceiptFooterTaxFreeLong : IEndOfReceiptFooterText
    {
        private readonly StringCollection builder;
        private readonly IFormatter formatter;
        private readonly bool isExemptVat;
        private readonly string tic;
        private readonly IEndOfReceiptTextFormat textFormat;

        /// <summary>
        /// The footer lines collect in this instance's own collection, so each CustomText call adds
        /// to the lines already there.
        /// </summary>
        internal EndOfReceiptFooterTaxFreeLong(bool isExemptVat, string tic, IFormatter formatter, bool addEmpty)
        {
            builder = new StringCollection();
            this.isExemptVat = isExemptVat;
            this.tic = tic;
            this.formatter = formatter;
            textFormat = new EndOfReceiptTextFormat(builder, formatter, addEmpty);
        }

        /// <summary>
        /// Custom end of receipt text.
        /// </summary>
        /// <example>
        /// ==================================================================
        /// 
        /// NULTA STOPA
        /// 
        /// PDV je obracunat po stopi 0%, na osnovu
        /// cl.25 stav 8. Zakona o porezu na dodatu 
        /// vrijednost.
        /// 
        /// Broj kartice: 12345678
        /// 
        /// ==================================================================
        /// </example>
        /// <returns>Custom end of receipt text.</returns>
        public StringCollection CustomText()
        {
            // Without the VAT exemption nothing is added and the collection is returned as it
            // stands.
            if (isExemptVat)
            {
                textFormat.EmptyLine();
                textFormat.CaptionLineHeader('=');
                textFormat.CaptionTextHeader("NULTA STOPA");
                textFormat.EmptyLine();
                textFormat.EmptyLine();

                // The legal text is split into three centred lines that each fit 40 columns.
                builder.Add(formatter.AlignCenter("PDV je obracunat po stopi 0%, na osnovu"));
                textFormat.EmptyLine();
                builder.Add(formatter.AlignCenter("cl.25 stav 8. Zakona o porezu na dodatu"));
                textFormat.EmptyLine();
                builder.Add(formatter.AlignCenter("vrijednost."));
                textFormat.EmptyLine();
                textFormat.EmptyLine();
                // The card label always prints, even when no card number is given.
                textFormat.TextLineOnFormats("Broj kartice:");
                if (!string.IsNullOrEmpty(tic))
                {
                    // The card number goes in the right column, after the label line.
                    builder.Add(formatter.AlignRightRightColumn(tic));
                }

                textFormat.EmptyLine();
                textFormat.CaptionLineFooter('=');
                textFormat.EmptyLine();
            }
            return builder;
        }
    }
}
