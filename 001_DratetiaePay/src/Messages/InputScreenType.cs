namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// Screen input types.
    /// </summary>
    public enum InputScreenType
    {
        /// <summary>
        /// Amount input follows the decimal count set for the screen, as its comment states.
        /// </summary>
        Alphanumeric = 1,       // Alhpanumeric screen input (any printable UTF-8 character). Uses the on screen buttons, does not use the external buttons
        Amount = 2,             // Amount formated according to ISO 4217. The decimal digits are truncated or added acoording to the value defined in the pos_screen_input_data::decval member.
        Numeric = 3,            // Numeric screen input. Uses the on screen buttons, does not use the external buttons
        IP = 4,                 // IP screen input (0.0.0.0-255.255.255.255). Uses the on screen buttons, does not use the external buttons
        Password = 5            // Password input (any printable UTF-8 character):- the application should not depend on the length of password because the terminal user interface is allowed to hide a password as soon as it receives it
    }
}
