using System;

namespace ECR_API.Message
{
    /// <summary>
    /// Whether the terminal prints the receipt, sent as one digit.
    /// </summary>
    public enum PrinterFlagField : UInt16
    {
        No = 0,
        Required = 1
    }
}
