/*
 * Left-pads the GTIN with zeros to 14 characters; longer values come back unchanged.
 */
namespace ESIR_API
{
    public class GtinParse4Teen : IGtinParse
    {
        private string gtin;

        public GtinParse4Teen(string gtin)
        {
            this.gtin = gtin;
        }

        public string GtinParse()
        {
            return gtin.PadLeft(14, '0');
        }
    }
}
