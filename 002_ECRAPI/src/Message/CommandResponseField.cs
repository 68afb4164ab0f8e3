using System;

namespace ECR_API.Message
{
    /// <summary>
    /// Outcome of an administrative command, sent as two digits.
    /// </summary>
    public enum CommandResponseField : UInt16
    {
        SuccessfullyExecuted = 0,
        CommunicationProblem = 1
    }
}
