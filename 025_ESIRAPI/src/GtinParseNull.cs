namespace ESIR_API
{
    /// <summary>
    /// Parsira tekst u null format
    /// </summary>
    public class GtinParseNull : IGtinParse
    {
        /// <summary>
        /// Inicijalizuje novu instancu <see cref="GtinParseNull"/> klase
        /// </summary>
        public GtinParseNull()
        { 
        }

        /// <summary>
        /// Pribavlja parsiran tekst null
        /// </summary>
        /// <returns>Koji žir proizvoda</returns>
        public string GtinParse()
        {
            // Always null. No code is ever produced.
            return null;
        }
    }
}
