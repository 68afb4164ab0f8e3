/*
 * Print returns a new empty StringCollection on each call, so callers get no lines to print.
 */
namespace Albeno.Pos.ApiComponent
{
    public class NullFormatPrintGet : IStringCollectionFormatPrint
    {
        public System.Collections.Specialized.StringCollection Print()
        {
            return new System.Collections.Specialized.StringCollection();
        }
    }
}
