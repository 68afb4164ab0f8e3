/*
 * Maps the status code of a points reply to an ILifeStartResult. Codes 0, 1 and 3 give Ok,
 * OkPartial and Warning with the converted data. Code 6 gives Repeat with only the description.
 * Codes 2, 4, 5 and 9 give Error with the converted data, and the data errors are appended to the
 * description. Any other code gives Error with a fixed message.
 */
using Albeno.StartLife.Enums;
using Albeno.StartLife.Members;
using System;
using System.Text;

namespace Albeno.StartLife.Manage
{
    public class LifeStartStatusCodeResponseGetPointsManager
    {
        private readonly LifeStartGetPointsResponse response;

        public LifeStartStatusCodeResponseGetPointsManager(LifeStartGetPointsResponse response)
        {
            this.response = response;
        }

        public ILifeStartResult ManageResponse()
        {
            LifeStartGetPointsConverter converter = new LifeStartGetPointsConverter();

            try
            {
                if (response.status.code == 0)
                {// Request was successful
                    return new LifeStartResult(LifeStartStatusType.Ok, converter.Convert(response), response.status.description);
                }
                else if (response.status.code == 1)
                {// Part of requested policy days is returned
                    return new LifeStartResult(LifeStartStatusType.OkPartial, converter.Convert(response), response.status.description);
                }
                else if (response.status.code == 3)
                {// Request was successful, with warning.
                     return new LifeStartResult(LifeStartStatusType.Warning, converter.Convert(response), response.status.description);
                }
                else if (response.status.code == 6)
                {// Waiting for API to respond...
                    return new LifeStartResult(LifeStartStatusType.Repeat, new GetPointsResult(response.status.description), response.status.description);
                }
                else if (response.status.code == 2 || response.status.code == 4 || response.status.code == 5 || response.status.code == 9)
                {// Request has error!
                    // For example, the description "Bad request" with one error {message
                    // "Missing", name "billno"} becomes "Bad request", a newline, then "[Missing
                    // (billno)]"; each error adds one such line.
                    return new LifeStartResult(LifeStartStatusType.Error, converter.Convert(response), response.status.description + AdditionalDescription());
                }
                else
                    return new LifeStartResult(LifeStartStatusType.Error, new GetPointsResult("NEOBRAĐENA GREŠKA"), "NEOBRAĐENA GREŠKA");
            }
            catch (Exception ex)
            {
                // A null response or status lands here, for example after an empty reply body. The
                // full exception text, including its stack trace, becomes both the message and the
                // description.
                return new LifeStartResult(LifeStartStatusType.Error, new GetPointsResult((ex.InnerException ?? ex).ToString()), (ex.InnerException ?? ex).ToString());
            }
        }

        private string AdditionalDescription()
        {
            string buffer = string.Empty;

            try
            {
                if (response.data != null && response.data.errors != null)
                    foreach (ChildDataInsuranceErrors item in response.data.errors)
                        buffer = string.Format(@"{0}{1}[{2} ({3}{4}", buffer, Environment.NewLine, item.message, item.name, @")]");
            }
            catch
            {
                // If reading the errors fails, all text collected so far is dropped, so the
                // description has no error lines at all.
                buffer = string.Empty;
            }

            return buffer;
        }
    }
}
