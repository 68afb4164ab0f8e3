namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// Symbol states for extended results: None, Checked or NotChecked.
    /// </summary>
    internal enum ResultExtendedSymbolType
    {
        None = 0,
        Checked = 1,
        NotChecked = 2
    }
}
