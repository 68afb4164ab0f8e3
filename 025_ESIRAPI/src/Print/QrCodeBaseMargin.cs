/*
 * Yields a left-margin string by paper size: Size42 gets four spaces and every other size gets an
 * empty string.
 */
namespace ESIR_API.Print
{
    internal class PadStringMarginCenter : IPadStringMargin
    {
        private string buffer = string.Empty;

        internal PadStringMarginCenter(int pad)
        {
            // A pad of zero or less keeps the empty string instead of calling new string, which
            // throws for a negative count.
            if (pad > 0) buffer = new string(' ', pad);
        }

        public string PadStringMargin
        {
            get 
            { 
                return buffer; 
            }
        }
    }

    internal class PadStringMarginFactory
    {
        internal IPadStringMargin Create(Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum paperSize)
        {
            if (paperSize == Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.PaperSizeEnum.Size42)
                return new PadStringMarginCenter(4);
            else return new PadStringMarginCenter(0);
        }
    }
}
