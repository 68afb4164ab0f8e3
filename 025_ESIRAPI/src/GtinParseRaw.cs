namespace ESIR_API
{
    /// <summary>
    /// Parsira tekst u formatu bez promene
    /// </summary>
    public class GtinParseRaw : IGtinParse
    {
        private string gtin;

        /// <summary>
        /// Inicijalizuje novu instancu <see cref="GtinParseRaw"/> klase
        /// </summary>
        /// <param name="gtin">Unešeni kod proizvoda koji se parsira</param>
        public GtinParseRaw(string gtin)
        {
            this.gtin = gtin;
        }

        /// <summary>
        /// Pribavlja parsiran tekst bez promene
        /// </summary>
        /// <returns>Koji žir proizvoda</returns>
        public string GtinParse()
        {
            // Returned exactly as given, including null, whatever its length.
            return this.gtin;
        }
    }
}
