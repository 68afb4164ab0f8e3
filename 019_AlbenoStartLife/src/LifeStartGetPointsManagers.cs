/*
 * Runs a get-points request with a cached key and at most one retry. The API key comes from the
 * injected provider, or from a new authorization call when the provider has none. If the service
 * answers ACCESS_ERROR, a fresh key is fetched, written to the provider and the call is repeated
 * once. Between Results calls, only the key stored by the provider carries state.
 */
using Albeno.StartLife.Configurations;
using Albeno.StartLife.Enums;
using Albeno.StartLife.Formats;
using Albeno.StartLife.Manage;
using Albeno.StartLife.Members;
using System;

namespace Albeno.StartLife
{
    public class LifeStartGetPointsManagers
    {
        private LifeStartGetPointsRequest lifeStartGetPointsRequest;
        private ILifeStartConfiguration lifeStartConfiguration;
        private IApiKeyDataProvider provider;

        private LifeStartGetPoints lifeStartGetPoints;


        public LifeStartGetPointsManagers(LifeStartGetPointsRequest lifeStartGetPointsRequest, ILifeStartConfiguration lifeStartConfiguration, IApiKeyDataProvider provider)
        {
            this.lifeStartGetPointsRequest = lifeStartGetPointsRequest;
            this.lifeStartConfiguration = lifeStartConfiguration;
            this.provider = provider;
        }
        public ILifeStartResult Results()
        {
            lifeStartGetPoints = new LifeStartGetPoints(lifeStartConfiguration, lifeStartGetPointsRequest, API_KEY(true));

            ILifeStartResult buffer = lifeStartGetPoints.GetResult();
            // Only ACCESS_ERROR triggers the retry. Other errors, including transport failures
            // that carry UNHANDLED_EXCEPTION, are returned unchanged.
            if (buffer != null && buffer.Response != null && buffer.Response.ResponseCodes == LifeStartResponseCodes.ACCESS_ERROR)
            {// iz baze se stavlja api key, a on mozda jekojom izmenom nije validan, pa saljem novi zahtev za ApiKeyt 
                string apiKeyBuffer = API_KEY(false);
                if (!string.IsNullOrEmpty(apiKeyBuffer))
                {
                    // The retry result is returned as is, even if it is ACCESS_ERROR again, so at
                    // most two points requests are sent.
                    lifeStartGetPoints = new LifeStartGetPoints(lifeStartConfiguration, lifeStartGetPointsRequest, apiKeyBuffer);
                    return lifeStartGetPoints.GetResult();
                }
                else
                    return new LifeStartResult(LifeStartStatusType.Error, new GetPointsResult("API KEY nije obezbedjen"), "API KEY nije obezbedjen");
            }
            else
                return buffer;
        }


        /// <summary>
        /// When read is true, the stored key is tried first. When read is false, or the store is
        /// empty, a new key is fetched and written to the provider. If authorization fails, an
        /// empty string is returned and the provider is not touched.
        /// </summary>
        private string API_KEY(bool read)
        {
            string apiKey;
            if (read)
            {
                apiKey = this.provider.Read();
                if (!string.IsNullOrEmpty(apiKey))
                    return apiKey;
            }

            string requestId = new LifeStartRequestIdGuid().Generate();
            LifeStartAuthorization authorization = new LifeStartAuthorization(lifeStartConfiguration, requestId);
            ILifeStartAuthorizationResult result = authorization.GetResult();
            if (result.LifeStartStatus == LifeStartStatusType.Ok)
            {
                string buffer = result.Buffer;
                this.provider.Write(buffer);
                return buffer;
            }
            else
                return string.Empty;
        }
    }
}
