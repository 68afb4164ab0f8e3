using System;

namespace ECR_API.Message
{
    /// <summary>
    /// State of the terminal application in a terminal status response, sent as three digits.
    /// </summary>
    public enum ApplicationStatusField : UInt16
    {
        Idle = 0,
        Busy = 1
    }
}
