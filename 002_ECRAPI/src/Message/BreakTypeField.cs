using System;

namespace ECR_API.Message
{
    /// <summary>
    /// Kind of break request, sent as two digits.
    /// </summary>
    public enum BreakTypeField : UInt16
    {
        ExitECRMode = 1
    }
}
