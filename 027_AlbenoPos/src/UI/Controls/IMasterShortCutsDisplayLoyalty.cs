namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// Shows a buffer string under the chosen DisplayTagType tag.
    /// </summary>
    internal interface IMasterShortCutsDisplayLoyalty
    {
        void DisplayTag(DisplayTagType tagType, string buffer);
    }
}
