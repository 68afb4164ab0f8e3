/*
 * Maps the status of an API-key reply to a LifeStartAuthorizationResult. For codes 0, 1, 2, 3, 4,
 * 5, 6 and 9, it copies the key, the description and the code, and derives the status from the
 * code. Any other code gives Error with UNHANDLED_EXCEPTION. That includes the -1 preset when the
 * JSON has no status. A null response or null status throws, and the catch reports it as Error.
 */
using Albeno.StartLife.Enums;
using Albeno.StartLife.Members;
using System;

namespace Albeno.StartLife.Manage
{
    public class LifeStartStatusCodeResponseManager
    {
        private readonly LifeStartGetApiKeyResponse response;

        public LifeStartStatusCodeResponseManager(LifeStartGetApiKeyResponse response)
        {
            this.response = response;
        }

        public ILifeStartAuthorizationResult ManageResponse()
        {
            ILifeStartAuthorizationResult buffer = new LifeStartAuthorizationResult();
            try
            {
                if (response.status.code == 0 || response.status.code == 1 || response.status.code == 3 || response.status.code == 6 || response.status.code == 2 || response.status.code == 4 || response.status.code == 5 || response.status.code == 9)
                {
                    // The key is copied for any known code, including error codes.
                    // LifeStartGetPointsManagers uses Buffer only when the status is Ok.
                    buffer.Buffer = (response.data == null) ? string.Empty : response.data.apikey;
                    buffer.LifeStartStatus = GetLifeStartStatusType();
                    buffer.Description = response.status.description;
                    // The raw code is cast, so ResponseCode follows the service's numbering
                    // directly.
                    buffer.ResponseCode = (LifeStartResponseCodes)response.status.code;
                }
                else
                {
                    buffer.Buffer = string.Empty;
                    buffer.LifeStartStatus = LifeStartStatusType.Error;
                    buffer.Description = "NEOBRAĐENA GREŠKA";
                    buffer.ResponseCode = LifeStartResponseCodes.UNHANDLED_EXCEPTION;
                }

                return buffer;
            }
            catch (Exception ex)
            {
                buffer.Buffer = string.Empty;
                buffer.LifeStartStatus = LifeStartStatusType.Error;
                buffer.Description = (ex.InnerException ?? ex).ToString();
                buffer.ResponseCode = LifeStartResponseCodes.UNHANDLED_EXCEPTION;
                return buffer;
            }
        }

        /// <summary>
        /// ManageResponse calls this only for known codes, so of its last two branches only the
        /// explicit error-code branch is reached from there; both give Error.
        /// </summary>
        private LifeStartStatusType GetLifeStartStatusType()
        {
            if (response.status.code == 0)
            {// Request is successful
                return LifeStartStatusType.Ok;
            }
            else if (response.status.code == 1)
            {// Part of requested policy days is returned.
                return LifeStartStatusType.OkPartial;
            }
            else if (response.status.code == 3)
            {// Request is successful, but with warning.
                return LifeStartStatusType.Warning;
            }
            else if (response.status.code == 6)
            {// Waiting for API to respond...
                return LifeStartStatusType.Repeat;
            }
            else if (response.status.code == 2 || response.status.code == 4 || response.status.code == 5 || response.status.code == 9)
            {// Request has error!
                return LifeStartStatusType.Error;
            }
            else
                return LifeStartStatusType.Error;
        }
    }
}
