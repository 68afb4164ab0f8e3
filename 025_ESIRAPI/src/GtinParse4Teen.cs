namespace ESIR_API
{
    /// <summary>
    /// Parsira tekst u formatu u nizu od 14 karaktera
    /// </summary>
    public class GtinParse4Teen : IGtinParse
    {
        private string gtin;

        /// <summary>
        /// Inicijalizuje novu instancu <see cref="GtinParse4Teen"/> klase
        /// </summary>
        /// <param name="gtin">Unešeni kod proizvoda koji se parsira</param>
        public GtinParse4Teen(string gtin)
        {
            this.gtin = gtin;
        }

        /// <summary>
        /// Pribavlja parsiran tekst u obliku niza od 14 karaktera
        /// </summary>
        /// <returns>Koji žir proizvoda</returns>
        public string GtinParse()
        {
            // Pads with zeros on the left to 14 characters: "12345678" gives "00000012345678".
            // Longer codes stay unchanged, and a null code throws.
            return this.gtin.PadLeft(14, '0');
        }
    }
}
