using System.Collections.Specialized;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// Class used when designing receipt footer(end of receipt text) for tax free receipts on fiscalization printers narrower than 40 characters.
    /// </summary>
    internal class EndOfReceiptFooterTaxFreeShort : IEndOfReceiptFooterText
    {
        private readonly StringCollection builder;
        private readonly bool isExemptVat;
        private readonly string tic;
        private readonly IFormatter formatter;
        private readonly IEndOfReceiptTextFormat textFormat;

        internal EndOfReceiptFooterTaxFreeShort(bool isExemptVat, string tic, IFormatter formatter, bool addEmpty)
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
        /// ========================================
        /// 
        /// NULTA STOPA
        /// 
        /// PDV je obracunat po stopi 0%,
        /// na osnovu cl.25 stav 8.
        /// Zakona o porezu na dodatu
        /// vrijednost.
        /// 
        /// Broj kartice: 12345678
        /// 
        /// ========================================
        /// </example>
        /// <returns>Custom end of receipt text.</returns>
        public StringCollection CustomText()
        {
            // Without the VAT exemption nothing is added, so callers get the collection with no
            // new lines.
            if (isExemptVat)
            {
                textFormat.EmptyLine();
                textFormat.CaptionLineHeader('=');
                textFormat.CaptionTextHeader("NULTA STOPA");
                textFormat.EmptyLine();
                textFormat.EmptyLine();

                // The legal text is split into four shorter centred lines so each fits paper
                // narrower than 40 columns.
                builder.Add(formatter.AlignCenter("PDV je obracunat po stopi 0%,"));
                textFormat.EmptyLine();
                builder.Add(formatter.AlignCenter("na osnovu cl.25 stav 8."));
                textFormat.EmptyLine();
                builder.Add(formatter.AlignCenter("Zakona o porezu na dodatu"));
                textFormat.EmptyLine();
                builder.Add(formatter.AlignCenter("vrijednost."));
                textFormat.EmptyLine();
                textFormat.EmptyLine();
                // The label prints even without a card number, leaving the number line out.
                textFormat.TextLineOnFormats("Broj kartice:");
                if (!string.IsNullOrEmpty(tic))
                {
                    // The card number is right-aligned on its own line below the label, not on the
                    // label's line.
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
