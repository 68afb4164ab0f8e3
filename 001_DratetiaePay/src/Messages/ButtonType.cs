namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// (External) button types.
    /// </summary>
    public enum ButtonType
    {
        /// <summary>
        /// This numbering differs from PinPadButton, so convert by name rather than by value.
        /// </summary>
        OK = 1,
        Stop = 2,
        Corr = 3,
        Help = 4,
        Menu = 5,
        Blanco = 6, // (with numeric keypad only)
        OnScreen1 = 11,
        OnScreen2 = 12,
        OnScreen3 = 13
    }
}
