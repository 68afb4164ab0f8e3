/*
 * Pass-through add-on: WrapText returns the buffer unchanged and CheckErrors is always null.
 */
namespace Albeno.Pos.UI.Forms
{
    class TextBoxBufferAddNone : ITextBoxBufferAddOn
    {
        public string WrapText(string buffer)
        {
            return buffer;
        }

        public Errors CheckErrors
        {
            get { return null; }
        }
    }
}
