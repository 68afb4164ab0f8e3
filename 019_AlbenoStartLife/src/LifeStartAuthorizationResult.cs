/*
 * Mutable holder for the outcome of the API-key request: a status, the key in Buffer, a
 * description and a response code. Until the response manager overwrites them, the defaults
 * describe an unhandled failure with status Null.
 */
using Albeno.StartLife.Enums;

namespace Albeno.StartLife
{
    public class LifeStartAuthorizationResult : ILifeStartAuthorizationResult
    {
        public LifeStartAuthorizationResult()
        {
            this.LifeStartStatus = LifeStartStatusType.Null;
            this.Buffer = string.Empty;
            this.Description = string.Empty;
            this.ResponseCode = LifeStartResponseCodes.UNHANDLED_EXCEPTION;
        }
        public LifeStartStatusType LifeStartStatus
        {
            get;
            set;
        }
        public string Buffer
        {
            get;
            set;
        }
        public string Description
        {
            get;
            set;
        }

        public LifeStartResponseCodes ResponseCode
        {
            get;
            set;
        }
    }
}
