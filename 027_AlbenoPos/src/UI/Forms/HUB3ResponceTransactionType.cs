namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// HUB3 response transaction kinds numbered 0 to 6; Default is the last, 6, not the zero value.
    /// </summary>
    internal enum HUB3ResponceTransactionType
    { 
        CheckAccount = 0,
        AuthorizeSession = 1,
        VoidSession = 2,
        VoidAccount = 3,
        Echo = 4,
        Error = 5,
        Default = 6
    }
}
