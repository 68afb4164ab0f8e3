using System;

namespace ECR_API.Message
{
    /// <summary>
    /// How the card authorised the transaction, one digit of the EMV data.
    /// </summary>
    public enum AuthStatusField : UInt16
    {
        Offline = 0,
        Online = 1
    }
}
