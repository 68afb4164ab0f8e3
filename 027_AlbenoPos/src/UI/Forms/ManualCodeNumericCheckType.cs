namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Manual numeric code checks: None, or Dialog.
    /// </summary>
    internal enum ManualCodeNumericCheckType
    {
        None = 0,
        Dialog = 1
    }
}
