using System;

namespace Albeno.Pos.Devices
{
    // Kept apart from OldSessionManager.cs, whose session check asks the cashier through MessageAlert (UI layer).
    internal class SessionBasics
    {
        internal string CashierName
        {
            get;
            set;
        }

        internal DateTime SessionDateTime
        {
            get;
            set;
        }

        internal System.Guid SessionGuid
        {
            get;
            set;
        }

        internal string CashierPassword
        {
            get;
            set;
        }
    }
}
