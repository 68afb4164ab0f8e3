/*
 * Describes a three-field input for name, surname and card number, with headers from
 * TextBoxInputEmbassyTags and the alphanumeric-with-special keyboard. Callers fill each helper's
 * Buffer through GetDictionary, and GetBuffer joins the buffers with commas in that order.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    class TextBoxInputEmbassy : ITextBoxInputUtil
    {
        private IList<TextBoxInputHelper> helper = new List<TextBoxInputHelper>();

        internal TextBoxInputEmbassy()
        {
            helper.Add(new TextBoxInputHelper(0, TextBoxInputEmbassyTags.TagName));
            helper.Add(new TextBoxInputHelper(1, TextBoxInputEmbassyTags.TagSurname));
            helper.Add(new TextBoxInputHelper(2, TextBoxInputEmbassyTags.TagID));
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
                    returnString += item.Buffer + ",";
                }

                // TrimEnd removes all trailing commas, so empty trailing fields vanish: "Ana", "",
                // "" give "Ana,,," and then "Ana". Commas inside a buffer are kept as they are, so
                // that buffer reads as two fields.
                returnString = returnString.TrimEnd(',');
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
