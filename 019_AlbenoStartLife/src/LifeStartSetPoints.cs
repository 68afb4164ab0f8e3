/*
 * Performs one set-points call with a given API key. The signature covers chain id, bill number,
 * total amount, request id and the key. The request is posted to the same ReqJson endpoint as
 * get-points. The reply is parsed with the get-points response type and manager, so both commands
 * share one result shape.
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
    public class LifeStartSetPoints
    {
        private readonly IHttpClientBuilder httpClientBuilder;
        private readonly string payload;

        public LifeStartSetPoints(
            ILifeStartConfiguration configuration, 
            LifeStartSetPointsRequest request, 
            string apiKey)
        {
            // request.parameters must be set; if it is null, the constructor throws here before
            // any request is sent.
            ILifeStartHashStringGenerator hashString = new LifeStartSetPointHashStringGenerator(request.chainid.ToString(), request.parameters.billno, request.parameters.totalamount, request.requestid, apiKey);
            this.httpClientBuilder = new HttpClientRequestBuilder(configuration, hashString.MakeSignatureHash());
            this.payload = JsonConvert.SerializeObject(request, Formatting.Indented);
        }

        public ILifeStartResult GetResult()
        {
            HttpClientBase httpClientBase = new HttpClientBase(httpClientBuilder);
            HttpClientResult result = httpClientBase.HttpClientRequest(payload);
            if (!result.StatusOk)
            {// Exception message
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
