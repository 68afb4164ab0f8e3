namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Advance-versus-document validation kinds: Total is 0 and Tax is 1.
    /// </summary>
    internal enum AdvanceVsDocumentValidationType
    {
        Total = 0,
        Tax = 1
    }
}
