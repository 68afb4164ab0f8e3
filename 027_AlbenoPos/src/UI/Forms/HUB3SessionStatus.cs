namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// HUB3 session states: Unauthorized at 0, then Authorized and CancelledByUser.
    /// </summary>
    internal enum HUB3SessionStatus
    { 
        Unauthorized = 0,
        Authorized = 1,
        CancelledByUser = 2
    }
}
