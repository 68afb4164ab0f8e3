/*
 * Describes a text-box input with one field, keyed 0 and labelled by the caller, and a keyboard
 * type that defaults to Numeric. GetBuffer reads that field's text with trailing commas removed,
 * so "12,5,," becomes "12,5". Any exception while reading gives an empty string instead.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    internal class TextBoxInputSingle : ITextBoxInputUtil
    {
        private TextBoxInputKeyboardType inputKeyboardType = TextBoxInputKeyboardType.Numeric;
        private IList<TextBoxInputHelper> helper = new List<TextBoxInputHelper>();

        internal TextBoxInputSingle(string inputLabel)
        {
            helper.Add(new TextBoxInputHelper(0, inputLabel));
        }

        internal TextBoxInputSingle(string inputLabel, TextBoxInputKeyboardType inputKeyboardType)
            : this(inputLabel)
        {
            this.inputKeyboardType = inputKeyboardType;
        }

        public IList<TextBoxInputHelper> GetDictionary
        {
            get { return helper; }
        }

        public string GetBuffer()
        {
            String buffer = String.Empty;
            try
            {
                buffer = helper[0].Buffer.TrimEnd(',');
            }
            catch
            {
                buffer = string.Empty;
            }

            return buffer;
        }

        public TextBoxInputKeyboardType InputKeyboardType
        {
            get { return inputKeyboardType; }
        }
    }
}
