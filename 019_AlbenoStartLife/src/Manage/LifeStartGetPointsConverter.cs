/*
 * Flattens a deserialized points response into a GetPointsResult, replacing each missing part with
 * a default: empty strings, zero amounts, false, and code 999 when status is absent. Amounts
 * arrive as strings and are parsed as decimals. Any exception, such as a failed parse, replaces
 * the whole result with a message-only GetPointsResult.
 */
using Albeno.StartLife.Members;
using System;
using System.Globalization;

namespace Albeno.StartLife.Manage
{
    public class LifeStartGetPointsConverter
    {
        public GetPointsResult Convert(LifeStartGetPointsResponse response)
        {
            try
            {
                string requestid = response.requestid ?? string.Empty;
                int yearsInsurance = ((response.data != null) ? response.data.yearsinsurance : 0);
                bool active = ((response.data != null) ? response.data.active : false);
                // The service sends amounts with a point, whatever the till's culture.
                decimal amountMax = ((response.data != null && response.data.amountmax != null) ? Decimal.Parse(response.data.amountmax, CultureInfo.InvariantCulture) : 0);
                string message = ((response.status != null && response.status.description != null) ? response.status.description : string.Empty);
                // A missing status block yields 999, which GetPointsResult then casts to
                // LifeStartResponseCodes.
                int code = ((response.status != null) ? response.status.code : 999);
                decimal lifeAmount = ((response.data != null && response.data.lifeamount != null) ? Decimal.Parse(response.data.lifeamount, CultureInfo.InvariantCulture) : 0);
                decimal warninglifeAmount = ((response.warning != null && response.warning.lifeamount != null) ? Decimal.Parse(response.warning.lifeamount, CultureInfo.InvariantCulture) : 0);
                decimal warningroundAmount = ((response.warning != null && response.warning.roundamount != null) ? Decimal.Parse(response.warning.roundamount, CultureInfo.InvariantCulture) : 0);
                decimal warningaddAmount = ((response.warning != null && response.warning.addamount != null) ? Decimal.Parse(response.warning.addamount, CultureInfo.InvariantCulture) : 0);

                GetPointsResult buffer = new GetPointsResult(requestid, yearsInsurance, active, amountMax, message, code, lifeAmount, warninglifeAmount, warningroundAmount, warningaddAmount);
                return buffer;
            }
            catch (Exception ex)
            {
                // For example, an amountmax of "abc" throws FormatException, and the result then
                // carries only that message, with UNHANDLED_EXCEPTION as its code.
                return new GetPointsResult((ex.InnerException ?? ex).Message);
            }
        }
    }
}
