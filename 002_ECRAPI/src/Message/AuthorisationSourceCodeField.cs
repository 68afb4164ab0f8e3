using System;

namespace ECR_API.Message
{
    /// <summary>
    /// Who authorised the transaction, sent as two digits.
    /// </summary>
    public enum AuthorisationSourceCodeField : UInt16
    {
        Terminal = 0,
        Host = 1,
        VoiceReferral = 2
    }
}
