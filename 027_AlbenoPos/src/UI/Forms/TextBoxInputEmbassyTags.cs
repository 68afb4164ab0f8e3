/*
 * Serbian header labels for the embassy input fields: name, surname and card number.
 */
namespace Albeno.Pos.UI.Forms
{
    class TextBoxInputEmbassyTags
    {
        internal static string TagName = "Ime";
        internal static string TagSurname = "Prezime";
        internal static string TagID = "Broj kartice";
    }
}
