/*
 * Supplies a fixed left margin of spaces: a positive pad yields that many spaces, and a zero or
 * negative pad leaves the margin an empty string.
 */
namespace Albeno.Pos.Devices
{
    class PadStringMarginCenter : IPadStringMargin
    {
        private string buffer = string.Empty;

        internal PadStringMarginCenter(int pad)
        {            
            if (pad > 0)
            {
                buffer = new string(' ', pad);
            }
        }

        #region IPadStringMargin Members

        public string PadStringMargin
        {
            get { return buffer; }
        }

        #endregion
    }
}
