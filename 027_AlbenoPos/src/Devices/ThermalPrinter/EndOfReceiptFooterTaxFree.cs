namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// Used when designing receipt footer(end of receipt text) for tax free receipts.
    /// For printers narrower than 40 chars see <see cref="EndOfReceiptFooterTaxFreeShort"/>, otherwise <see cref="EndOfReceiptFooterTaxFreeLong"/>
    /// </summary>
    internal class EndOfReceiptFooterTaxFree
    {
        /// <summary>
        /// Creates needed class depending on fiscalization printer char width.
        /// </summary>
        /// <returns>Class which creates custom end of fiscal receipt text depending on fiscalization printer char width</returns>
        internal IEndOfReceiptFooterText Create(EndOfReceiptFooterTextParamWrapper wrapper, IFormatter formatter, int paperwidth)
        {
            var isExemptVat = wrapper.IsExemptVat;
            var tic = wrapper.TIC;
            // The 40-column cutoff matches the narrow-paper switch in the report title, so both
            // change layout at the same width.
            if (paperwidth < 40)
            {
                return new EndOfReceiptFooterTaxFreeShort(isExemptVat, tic, formatter, wrapper.AddEmptyRow);
            }

            return new EndOfReceiptFooterTaxFreeLong(isExemptVat, tic, formatter, wrapper.AddEmptyRow);
        }
    }
}
