/*
 * Maps the embassy non-fiscal model setting to receipt text from the UI string table. Embassy and
 * Refaction each pick their own entry, and any other value yields an empty string.
 */
namespace Albeno.Pos.SCO
{
    internal class EmbassiesNonFiscalUtil
    {
        internal static string GetDiplomatsReceiptText(EmbassiesNonFiscalModelConfiguration embassiesNonFiscalModel)
        {
            if (embassiesNonFiscalModel == EmbassiesNonFiscalModelConfiguration.Embassy)
            { return Albeno.Pos.UI.Strings.List[733]; }
            else if (embassiesNonFiscalModel == EmbassiesNonFiscalModelConfiguration.Refaction)
            { return Albeno.Pos.UI.Strings.List[908]; }

            return string.Empty;
        }
    }
}
