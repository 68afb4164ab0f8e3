using System;

namespace ECR_API.Message
{
    /// <summary>
    /// Administrative command the register asks the terminal to run, sent as two digits.
    /// </summary>
    public enum AdministrativeCommandTypeField : UInt16
    {
        Login = 1,
        Logout = 2,
        CloseDay = 3
    }
}
