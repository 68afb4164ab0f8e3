/*
 * Implements IGtinParse by returning the GTIN exactly as given, without padding.
 */
namespace ESIR_API
{
    public class GtinParseRaw : IGtinParse
    {
        private string gtin;

        public GtinParseRaw(string gtin)
        {
            this.gtin = gtin;
        }

        public string GtinParse()
        {
            return gtin;
        }
    }
}
