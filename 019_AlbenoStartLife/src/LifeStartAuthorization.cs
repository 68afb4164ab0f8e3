/*
 * Requests an API key from the service. The constructor serializes request id, username and
 * password into the JSON body once. GetResult posts that body through HttpClientBase. A transport
 * failure becomes an Error result; otherwise the reply is deserialized and
 * LifeStartStatusCodeResponseManager maps its status code. The key ends up in the result's Buffer.
 */
using Albeno.StartLife.Configurations;
using Albeno.StartLife.Enums;
using Albeno.StartLife.Manage;
using Albeno.StartLife.Members;
using Newtonsoft.Json;
using System;

namespace Albeno.StartLife
{
    public class LifeStartAuthorization
    {
        private readonly IHttpClientBuilder httpClientBuilder;
        private readonly string payload;

        public LifeStartAuthorization(
            ILifeStartConfiguration configuration,
            string requestId)
        {
            this.httpClientBuilder = new HttpClientAutorizationBuilder(configuration);
            // An anonymous object is used, so the JSON keys are exactly these lowercase property
            // names.
            var request = new { requestid = requestId, username = configuration.UserName, password = configuration.Password };
            this.payload = JsonConvert.SerializeObject(request);
        }

        public ILifeStartAuthorizationResult GetResult()
        {
            HttpClientBase httpClientBase = new HttpClientBase(httpClientBuilder);
            HttpClientResult result = httpClientBase.HttpClientRequest(payload);

            if (!result.StatusOk)
            {// Exception message
                LifeStartAuthorizationResult buffer = new LifeStartAuthorizationResult();
                buffer.Buffer = string.Empty;
                buffer.LifeStartStatus = LifeStartStatusType.Error;
                buffer.Description = result.Result;
                buffer.ResponseCode = LifeStartResponseCodes.UNHANDLED_EXCEPTION;
                return buffer;
            }
            else
            {
                // Exceptions from deserialization are not caught here and reach the caller. An
                // empty body deserializes to null, and the manager's own catch then reports an
                // Error.
                LifeStartGetApiKeyResponse resultJsonObj = JsonConvert.DeserializeObject<LifeStartGetApiKeyResponse>(result.Result);
                LifeStartStatusCodeResponseManager manager = new LifeStartStatusCodeResponseManager(resultJsonObj);
                return manager.ManageResponse();
            }
        }
    }
}
