/*
 * Performs one get-points call with a given API key. The constructor computes the signature from
 * chain id, request id and the key, then sets up the signed client and serializes the request as
 * indented JSON. GetResult posts the body and turns either a transport error or the parsed reply
 * into an ILifeStartResult.
 */
using Albeno.StartLife.Configurations;
using Albeno.StartLife.Enums;
using Albeno.StartLife.Formats;
using Albeno.StartLife.Manage;
using Albeno.StartLife.Members;
using Newtonsoft.Json;
using System;

namespace Albeno.StartLife
{
    public class LifeStartGetPoints
    {
        private readonly IHttpClientBuilder httpClientBuilder;
        private readonly string payload;

        public LifeStartGetPoints(
            ILifeStartConfiguration configuration, 
            LifeStartGetPointsRequest request, 
            string apiKey)
        {
            ILifeStartHashStringGenerator hashString = new LifeStartGetPointHashStringGenerator(request.chainid.ToString(), request.requestid, apiKey);
            this.httpClientBuilder = new HttpClientRequestBuilder(configuration, hashString.MakeSignatureHash());
            this.payload = JsonConvert.SerializeObject(request, Formatting.Indented);
        }

        public ILifeStartResult GetResult()
        {
            HttpClientBase httpClientBase = new HttpClientBase(httpClientBuilder);
            HttpClientResult result = httpClientBase.HttpClientRequest(payload);
            if (!result.StatusOk)
            {// Exception message
                // The error text becomes both the description and the message of a placeholder
                // GetPointsResult whose ResponseCodes is UNHANDLED_EXCEPTION. Because of that
                // code, the ACCESS_ERROR retry in LifeStartGetPointsManagers does not fire.
                return new LifeStartResult(LifeStartStatusType.Error, new GetPointsResult(result.Result), result.Result);
            }
            else
            {
                LifeStartGetPointsResponse resultJsonObj = JsonConvert.DeserializeObject<LifeStartGetPointsResponse>(result.Result);
                LifeStartStatusCodeResponseGetPointsManager manager = new LifeStartStatusCodeResponseGetPointsManager(resultJsonObj);
                return manager.ManageResponse();
            }
        }
    }
}
