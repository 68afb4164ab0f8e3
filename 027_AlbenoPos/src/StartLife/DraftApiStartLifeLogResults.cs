/*
 * Writes the outcome of a life start request to the host tables at a later point, working from a
 * JSON copy of the request rather than the request object. Successful and partial results are
 * rebuilt into a response and a request and saved through InsertPosStartLife. Other statuses are
 * saved as a protocol error that holds both JSON texts. Both writes pass a null SqlCommand, and
 * any Errors they return is only written to the log, never returned or thrown.
 */
namespace Albeno.Pos.StartLife
{
    using Albeno.Pos.ApiComponent;
    using Albeno.Pos.Hosts;
    using Albeno.StartLife;
    using Albeno.StartLife.Formats;
    using Albeno.StartLife.Members;
    using log4net;
    using System;

    internal class DraftApiStartLifeLogResults : IDraftApiRequestLogResults
    {
        private readonly Host host;
        private readonly string jsonRequest;
        private readonly ILifeStartResult results;
        /// <summary>
        /// Card number passed to the response converter and to the protocol error record.
        /// </summary>
        private readonly string bufferNo;
        private readonly Guid receiptGuid_ID;

        internal DraftApiStartLifeLogResults(Host host, string jsonRequest, ILifeStartResult results, string bufferNo, Guid receiptGuidID)
        {
            this.host = host;
            this.jsonRequest = jsonRequest;
            this.results = results;
            this.bufferNo = bufferNo;
            this.receiptGuid_ID = receiptGuidID;
        }

        public void LogResults()
        {
            string jsonResponse;
            ApiResponseStatusType ApiResponseStatus;

            try
            {
                // A failing status mapping falls back to Null, which routes the outcome to the
                // protocol-error branch.
                ApiResponseStatus = LifeStartResponseConverter.ConvertLifeStartResponseStatusType(results.LifeStartStatus);
            }
            catch
            {
                ApiResponseStatus = ApiResponseStatusType.Null;
            }

            if (ApiResponseStatus == ApiResponseStatusType.Ok || ApiResponseStatus == ApiResponseStatusType.OkPartial)
            {
                LifeStartResponse apiResponse = LifeStartResponseConverter.Convert(results, bufferNo);
                // The request is recovered by deserializing the stored JSON text, so the insert
                // receives whatever object that text produces.
                LifeStartSetPointsRequest request = Deserializer.OnDeserialize(jsonRequest);
                Errors errors = host.InsertPosStartLife(null, receiptGuid_ID, apiResponse, request);
                if (errors != null)
                {
                    // The level check skips building the formatted message when warnings are
                    // switched off.
                    if (Logger.Log.IsWarnEnabled)
                    {
                        Logger.Log.WarnFormat("Error while executing LogResult method. InsertPosStartLife has returned: {0}", errors.Message);
                    }
                }
                return;

            }
            else
            {
                try
                {
                    jsonResponse = Newtonsoft.Json.JsonConvert.SerializeObject(results.Response, Newtonsoft.Json.Formatting.None);
                }
                catch (Exception ex)
                {
                    jsonResponse = string.Empty;

                    if (Logger.Log.IsErrorEnabled)
                    {
                        Logger.Log.Error("Error while attempting to serialize response object GetPointsResult. Empty string will be logged as response! Exception details: ", ex);
                    }
                }

                // The response has already been serialized, but with an empty request text nothing
                // is written at all, only a warning.
                if (string.IsNullOrEmpty(jsonRequest))
                {
                    if (Logger.Log.IsWarnEnabled)
                    {
                        Logger.Log.Warn("exectuting LogResult method. Json jsonRequest parameter is null or empty.");
                    }

                    return;
                }

                // The status passed here may be Null when the mapping above failed.
                Errors error = host.InsertPosInsertApiProtocolError(null, receiptGuid_ID, jsonRequest, jsonResponse, ApiProtocolLogType.StartLifeApi, bufferNo, ApiResponseStatus);

                if (error != null)
                {
                    if (Logger.Log.IsWarnEnabled)
                    {
                        Logger.Log.WarnFormat("Error while executing LogResult method. InsertPosInsertApiProtocol has returned: {0}", error.Message);
                    }
                }
            }           
        }
    }
}
