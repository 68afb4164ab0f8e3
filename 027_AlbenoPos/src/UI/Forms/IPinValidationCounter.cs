namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Returns the PIN validation count as an integer through GetCount.
    /// </summary>
    internal interface IPinValidationCounter
    {
        int GetCount();
    }
}
