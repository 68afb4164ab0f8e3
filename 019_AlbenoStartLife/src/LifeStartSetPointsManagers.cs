/*
 * Runs a set-points request with a cached key and at most one retry. The key comes from the
 * provider, or from a new authorization call when the provider has none. On ACCESS_ERROR, a fresh
 * key is fetched and stored, and the request is sent once more. Each Results call builds new
 * LifeStartSetPoints objects, so only the stored key persists between calls.
 */
using Albeno.StartLife.Configurations;
using Albeno.StartLife.Enums;
using Albeno.StartLife.Formats;
using Albeno.StartLife.Manage;
using Albeno.StartLife.Members;


namespace Albeno.StartLife
{
    public class LifeStartSetPointsManagers
    {
        private LifeStartSetPointsRequest lifeStartSetPointsRequest;
        private ILifeStartConfiguration lifeStartConfiguration;
        private IApiKeyDataProvider provider;

        /// <summary>
        /// Holds the LifeStartSetPoints of the current attempt; it is replaced when the request is
        /// retried.
        /// </summary>
        private LifeStartSetPoints lifeStartGetPoints;


        public LifeStartSetPointsManagers(
            LifeStartSetPointsRequest lifeStartSetPointsRequest, 
            ILifeStartConfiguration lifeStartConfiguration, 
            IApiKeyDataProvider provider)
        {
            this.lifeStartSetPointsRequest = lifeStartSetPointsRequest;
            this.lifeStartConfiguration = lifeStartConfiguration;
            this.provider = provider;
        }
        public ILifeStartResult Results()
        {
            lifeStartGetPoints = new LifeStartSetPoints(lifeStartConfiguration, lifeStartSetPointsRequest, API_KEY(true));

            ILifeStartResult buffer = lifeStartGetPoints.GetResult();
            // Only ACCESS_ERROR triggers the retry; transport failures carry UNHANDLED_EXCEPTION
            // and are returned as they are.
            if (buffer != null && buffer.Response != null && buffer.Response.ResponseCodes == LifeStartResponseCodes.ACCESS_ERROR)
            {// iz baze se stavlja api key, a on mozda jekojom izmenom nije validan, pa saljem novi zahtev za ApiKeyt 
                string apiKeyBuffer = API_KEY(false);
                if (!string.IsNullOrEmpty(apiKeyBuffer))
                {
                    // The retry resends the same request object, with the same request id, under
                    // the new key. A second ACCESS_ERROR is returned as is.
                    lifeStartGetPoints = new LifeStartSetPoints(lifeStartConfiguration, lifeStartSetPointsRequest, apiKeyBuffer);
                    return lifeStartGetPoints.GetResult();
                }
                else
                    return new LifeStartResult(LifeStartStatusType.Error, new GetPointsResult("API KEY nije obezbedjen"), "API KEY nije obezbedjen");
            }
            else
                return buffer;
        }
        

        /// <summary>
        /// With read true, the stored key is used if present. Otherwise a new key is requested
        /// under a new GUID request id and saved to the provider. If authorization does not return
        /// Ok, an empty string is returned.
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
