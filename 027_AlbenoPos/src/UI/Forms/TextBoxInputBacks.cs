/*
 * Describes a two-field input headed "IBFM" then "BI", with ids 0 and 1 and the
 * alphanumeric-with-special keyboard. Callers fill each helper's Buffer through GetDictionary, and
 * GetBuffer joins the buffers in list order with hyphens.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    class TextBoxInputBacks : ITextBoxInputUtil
    {
        private const string ibfm = "IBFM";
        private const string bi = "BI";
        private char delimiter = '-';

        private IList<TextBoxInputHelper> helper = new List<TextBoxInputHelper>();

        internal TextBoxInputBacks()
        {
            helper.Add(new TextBoxInputHelper(0, ibfm));
            helper.Add(new TextBoxInputHelper(1, bi));
        }

        public IList<TextBoxInputHelper> GetDictionary
        {
            get { return helper; }
        }

        public string GetBuffer()
        {
            string returnString = string.Empty;

            try
            {
                foreach (TextBoxInputHelper item in this.helper)
                {
                    returnString += item.Buffer + this.delimiter;
                }

                // TrimEnd strips every trailing hyphen, not just the last separator. Buffers "12"
                // and "" give "12--" and then "12", and a hyphen at the end of the last buffer is
                // lost as well.
                returnString = returnString.TrimEnd(this.delimiter);
            }
            catch
            {
                returnString = string.Empty;
            }

            return returnString;
        }

        public TextBoxInputKeyboardType InputKeyboardType
        {
            get
            {
                return TextBoxInputKeyboardType.AlphaNumericSpecial;
            }
        }
    }
}
