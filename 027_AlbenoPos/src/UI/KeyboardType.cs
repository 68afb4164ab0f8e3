namespace Albeno.Pos.UI
{
    /// <summary>
    /// Keyboard kinds: Numeric is 0 and Alphanumeric is 1.
    /// </summary>
    internal enum KeyboardType
    { 
        Numeric = 0, 
        Alphanumeric = 1
    }
}
