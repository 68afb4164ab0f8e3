namespace Dratetia.ePay.Messages
{
    /// <summary>
    /// The values are not contiguous (8 and 9 are absent), and -1 marks a device or COM failure.
    /// Compare by name, not by range.
    /// </summary>
    public enum ScreenDisplayResult
    {
        DeviceOrCommError = -1, // A device or COM error has occurred
        Error = 0,
        Timeout = 1, // The display has been removed due to time-out
        CompletedOK = 2, // The user pressed the green key and selected a completing option
        CommandPressed = 3, // The user pressed OK, Stop, Corr, Menu, Blanco or Help and selected a command item
        EnteredValue = 4, // The user pressed an on-screen button and entered a value
        SelectedItem = 5, // The user pressed an on-screen button and selected a menu item
        PasswordNotOk = 6, // The user pressed an on-screen button and entered a password that is not ok
        PasswordOk = 7, // The user pressed an on-screen button and entered a password ok
        KeyPressed = 10, // The user pressed a key in the external key-pad (numeric keys, OK, Stop, Corr, Help, Blanco, or Menu)
        Aborted = 11, // The application aborted the display of the screen (please note that the app. can abort the display if a pin-pad button is pressed)
    }
}
