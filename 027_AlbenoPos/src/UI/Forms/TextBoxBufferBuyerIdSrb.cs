/*
 * Tags buyer-ID input with the numeric value of the PredefinedListBuyerIdType given at
 * construction, producing "value:buffer". Null or empty input instead records the error built from
 * string table entry 719, which CheckErrors then exposes, and returns an empty string.
 */
using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    class TextBoxBufferBuyerIdSrb : ITextBoxBufferAddOn
    {
        private Errors _error;
        PredefinedListBuyerIdType buyerIdType;

        internal TextBoxBufferBuyerIdSrb(PredefinedListBuyerIdType buyerIdType)
        {
            this.buyerIdType = buyerIdType;
        }

        public string WrapText(string buffer)
        {
            if (string.IsNullOrEmpty(buffer))
            {
                _error = new Errors(Strings.List[719]);
                return string.Empty;
            }

            return string.Format("{0}:{1}", ((int)buyerIdType).ToString(), buffer);
        }

        public Errors CheckErrors
        {
            get { return _error; }
        }
    }
}
