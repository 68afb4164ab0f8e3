/*
 * Picks the input form for the embassy identification number and normalises the text that was
 * typed. InputUtil asks an extra question only for the VAT_CL25 type, and BufferPrepare runs
 * afterwards on the entered text.
 */
namespace Albeno.Pos.Hosts
{
    using System.Windows.Forms;
    using Albeno.Pos.UI.Forms;

    class TextBoxInputEmbassyList
    {
        private readonly string exemptVatType;
        private readonly IWin32Window owner;

        internal TextBoxInputEmbassyList(string exemptVatType, IWin32Window owner)
        {
            this.exemptVatType = exemptVatType;
            this.owner = owner;
        }

        internal ITextBoxInputUtil InputUtil()
        {
            try
            {
                // Declining the prompt for VAT_CL25 gives a single field. A yes, any other type,
                // an empty type or an exception gives TextBoxInputEmbassy.
                if (!string.IsNullOrEmpty(this.exemptVatType) && this.exemptVatType == "VAT_CL25" && !Permit.Show(this.owner, "Da li želite da unese ime i prezime kupca?", ""))
                {
                    return new TextBoxInputSingle(TextBoxInputEmbassyTags.TagID, TextBoxInputKeyboardType.AlphaNumericSpecial);
                }
                else
                {
                    return new TextBoxInputEmbassy();
                }                
            }
            catch
            {                
                return new TextBoxInputEmbassy();
            }
        }

        /// <summary>
        /// Example: "AB123" becomes ",,AB123", which puts the text in the third comma-separated
        /// field, while "A,B,C" comes back unchanged.
        /// </summary>
        internal string BufferPrepare(string buffer)
        {
            if (!buffer.Contains(","))
            {
                return ",," + buffer;
            }
            else
            {
                return buffer;
            }
        }
    }
}
