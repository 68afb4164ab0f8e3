using System;

namespace ECR_API.Message
{
    /// <summary>
    /// PIN entry progress reported by a PIN entry event, sent as two digits.
    /// </summary>
    public enum PINEntryStatusField : UInt16
    {
        PINEntryRequired = 0,
        PINEntryHasBeenSuccesfull = 1,
        WrongPIN = 2
    }
}
