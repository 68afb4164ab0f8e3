/*
 * Holds one input field: an id and a header fixed at construction, and a settable Buffer that
 * starts empty, which the input utilities fill and then join.
 */
using System;

namespace Albeno.Pos.UI.Forms
{
    class TextBoxInputHelper
    {
        private int id;
        private string header;
        private string buffer = string.Empty;

        internal TextBoxInputHelper(int id, string header)
        {
            this.id = id;
            this.header = header;
        }

        internal int ID
        {
            get { return id; }
        }

        internal string Header
        {
            get { return header; }
        }

        internal string Buffer
        {
            get { return buffer; }
            set { buffer = value; }
        }
    }
}
