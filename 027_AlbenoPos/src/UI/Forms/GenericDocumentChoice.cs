using System.Collections.Generic;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Picks one of the sector's document codes (import, export or items-to-document codes); the
    /// header is string headerPtr. AddSpecial adds an entry whose label differs from its code.
    /// </summary>
    class GenericDocumentChoice : ChoiceDialog
    {
        public GenericDocumentChoice(int headerPtr, IEnumerable<string> codes)
        {
            header.Ptr = headerPtr;
            foreach (string code in codes)
            {
                AddChoice(code, code);
            }
        }

        public void AddSpecial(string code, string label)
        {
            AddChoice(code, label);
        }
    }
}
