/*
 * Prefixes the buffer with the uid from the fiscal helper's current status, so uid U and buffer B
 * give "U-B"; if the status is not OK, it records an error for CheckErrors and returns an empty
 * string.
 */
namespace Albeno.Pos.UI.Forms
{
    class TextBoxBufferAddRefundSrb : ITextBoxBufferAddOn
    {
        private Errors _error;

        public string WrapText(string buffer)
        {
            var status = Albeno.Fiscal.Srb.AlbenoFiscalHelperSrb.GetStatus();

            if(!status.IsOK)
            {
                _error = new Errors("Podatak LPFR (koji čini JID) nije dostupan, povrat nije moguć jer neće biti dostupna referenca ka izvornom računu.");
                return string.Empty;
            }

            return status.uid + "-" + buffer;
        }

        public Errors CheckErrors
        {
            get { return _error; }
        }
    }
}
