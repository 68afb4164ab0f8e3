using System;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// HUB3 account statuses, running from Neutral at 0 to DeleteAccountDB at 4.
    /// </summary>
    internal enum HUB3AccountStatus
    {
        Neutral = 0,
        ValidatedFalse = 1,
        ValidatedOk = 2,
        Void = 3,
        DeleteAccountDB = 4
    }
}
