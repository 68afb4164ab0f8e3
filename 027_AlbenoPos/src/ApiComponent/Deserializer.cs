/*
 * Turns a JSON string into a LifeStartSetPointsRequest with Json.NET. Any exception is caught,
 * logged when error logging is on, and replaced by a null result, so callers must treat null as a
 * failed parse.
 */
using log4net;
using Newtonsoft.Json;
using Albeno.StartLife.Members;
using System;

namespace Albeno.Pos.ApiComponent
{
    internal class Deserializer
    {
        internal static LifeStartSetPointsRequest OnDeserialize(string json)
        {
            try
            {
                // A JSON text of null also yields null without an exception, so a null result does
                // not always mean an error was logged.
                LifeStartSetPointsRequest result = JsonConvert.DeserializeObject<LifeStartSetPointsRequest>(json);
                if (Logger.Log.IsDebugEnabled)
                {
                    Logger.Log.Debug("Calling OnDeserialize method to deserialize json string to object");
                }

                return result;
            }
            catch (Exception exception)
            {
                if (Logger.Log.IsErrorEnabled)
                {
                    Logger.Log.Error("Error while attempting to deserialize json string to LifeStartSetPointsRequest [DraftReceiptModifierStartLifeExecutor:IDraftReceiptModifierApiRequestExecutor OnDeserialize()]. Exception details: ", exception);
                }
                
                return null;
            }
        }
    }
}
