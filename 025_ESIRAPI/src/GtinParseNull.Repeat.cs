/*
 * Implements IGtinParse by always returning null from GtinParse.
 */
namespace ESIR_API
{
    public class GtinParseNull : IGtinParse
    {
        public string GtinParse()
        {
            return null;
        }
    }
}
