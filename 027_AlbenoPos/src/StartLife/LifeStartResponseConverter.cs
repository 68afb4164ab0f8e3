/*
 * Maps the service library's result and enums onto LifeStartResponse and the POS enums. Convert
 * copies the fields and routes the status and response code through the two mapping methods. If
 * reading the result throws, for example because Response is null, the error is logged and a
 * default no-data response carrying the card number is returned. Convert therefore returns a
 * non-null LifeStartResponse.
 */
using System;
using Albeno.Pos.Devices;
using Albeno.StartLife;
using Albeno.StartLife.Members;
using Albeno.StartLife.Enums;

namespace Albeno.Pos.StartLife
{
    class LifeStartResponseConverter
    {
        /// <summary>
        /// bufferCodeNo is the card number the request was made for; it is stored on the response
        /// in both the success path and the fallback path.
        /// </summary>
        internal static LifeStartResponse Convert(ILifeStartResult result, string bufferCodeNo)
        {
            try
            {
                return new LifeStartResponse(bufferCodeNo)
                           {
                               Description = result.Description,
                               Active = result.Response.Active,
                               AmountMax = result.Response.AmountMax,
                               LifeAmount = result.Response.LifeAmount,
                               Message = result.Response.Message,
                               Requestid = result.Response.Requestid,
                               ResponseCodes = ConvertLifeStartResponseStatusCodes(result.Response.ResponseCodes),
                               WarningaddAmount = result.Response.WarningaddAmount,
                               WarningLifeAmount = result.Response.WarningLifeAmount,
                               WarningroundAmount = result.Response.WarningroundAmount,
                               YearsInsurance = result.Response.YearsInsurance,
                               LifeStartStatus = ConvertLifeStartResponseStatusType(result.LifeStartStatus)
                           };

            }
            catch (Exception ex)
            {
                if (Logger.Log.IsErrorEnabled) Logger.Log.Error("Error while converting ILifeStartResult to LifeStartResponse", ex);
                return new LifeStartResponse(bufferCodeNo);
            }
        }

        /// <summary>
        /// Maps values by name; any status other than the five listed becomes
        /// ApiResponseStatusType.Null.
        /// </summary>
        internal static ApiResponseStatusType ConvertLifeStartResponseStatusType(LifeStartStatusType statusType)
        {
            if (statusType == LifeStartStatusType.Ok) return ApiResponseStatusType.Ok;
            if (statusType == LifeStartStatusType.OkPartial) return ApiResponseStatusType.OkPartial;
            if (statusType == LifeStartStatusType.Warning) return ApiResponseStatusType.Warning;
            if (statusType == LifeStartStatusType.Repeat) return ApiResponseStatusType.Repeat;
            if (statusType == LifeStartStatusType.Error) return ApiResponseStatusType.Error;
            return ApiResponseStatusType.Null;
        }

        /// <summary>
        /// Maps values by name; any code not among the eight listed is reported as OK.
        /// </summary>
        internal static LifeStartResponseStatusCodes ConvertLifeStartResponseStatusCodes(LifeStartResponseCodes responseCodes)
        {
            if (responseCodes == LifeStartResponseCodes.ACCESS_ERROR) return LifeStartResponseStatusCodes.ACCESS_ERROR;
            if (responseCodes == LifeStartResponseCodes.INVALID_DATA_ERROR) return LifeStartResponseStatusCodes.INVALID_DATA_ERROR;
            if (responseCodes == LifeStartResponseCodes.SETUP_ERROR) return LifeStartResponseStatusCodes.SETUP_ERROR;
            if (responseCodes == LifeStartResponseCodes.UNHANDLED_EXCEPTION) return LifeStartResponseStatusCodes.UNHANDLED_EXCEPTION;
            if (responseCodes == LifeStartResponseCodes.SYSTEM_ERROR) return LifeStartResponseStatusCodes.SYSTEM_ERROR;
            if (responseCodes == LifeStartResponseCodes.DUPLICATE_TRANSACTION) return LifeStartResponseStatusCodes.DUPLICATE_TRANSACTION;
            if (responseCodes == LifeStartResponseCodes.OPTIMISTIC_CONCURRENCY) return LifeStartResponseStatusCodes.OPTIMISTIC_CONCURRENCY;
            if (responseCodes == LifeStartResponseCodes.PARTIALLY_APPROVED) return LifeStartResponseStatusCodes.PARTIALLY_APPROVED;
            return LifeStartResponseStatusCodes.OK;
        }
    }
}
