namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// The scanned items shown in the preview list and their total.
    /// </summary>
    internal interface IItemsPreviewManager
    {
        decimal TotalPrice { get; }

        Albeno.Pos.Search.ResultCollection Results { get; }
    }
}
