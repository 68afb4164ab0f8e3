namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Merges a buyer id buffer string into one resulting string.
    /// </summary>
    internal interface IBuyerIdMerger
    { 
        string Merge(string buffer);
    }
}
