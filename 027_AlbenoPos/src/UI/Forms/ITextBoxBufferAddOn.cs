namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Wraps a text buffer and exposes an Errors value.
    /// </summary>
    internal interface ITextBoxBufferAddOn
    {
        string WrapText(string buffer);
        Errors CheckErrors { get; }
    }
}
