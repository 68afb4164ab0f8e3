/*
 * Builds an AdminResponse from a terminal administrative response and the card totals supplied by
 * the caller. Convert copies the command response and command type as integers, copies the two
 * optional data fields unchanged and attaches the totals as given. When debug logging is enabled,
 * it also logs the source values.
 */
using System;
using ECR_API.Message;
using ECR_API.Message.P2E;

using Albeno.IngenicoBull;


namespace Albeno.IngenicoBull
{
    /// <summary>
    /// AdministrativeResponseConverter provides a class to convert the BullResponse into 
    /// the AdminResponse.
    /// </summary>
    internal class AdministrativeResponseConverter
    {
        public static AdminResponse Convert(AdministrativeResponse response, CardTotals cardTotals)
        {
            var administrativeResponse = new AdminResponse();

            // Both enum values are stored as their integer codes, so callers compare them as
            // numbers and not as enum members.
            administrativeResponse.CommandResponse = (int)response.CommandResponse;
            administrativeResponse.CommandType = (int)response.CommandType;
            administrativeResponse.OptionalAdministrativeResponseDataField1 = response.OptionalAdministrativeResponseDataField1;
            administrativeResponse.OptionalAdministrativeResponseDataField2 = response.OptionalAdministrativeResponseDataField2;
            // The totals are supplied by the caller and not read from the terminal response; a
            // null here stays null.
            administrativeResponse.CardTotal = cardTotals;

            if (Logger.Log.IsDebugEnabled)
            {
                Logger.Log.DebugFormat("AdministrativeResponseConverter => Checking AdministrativeResponse values CommandResponse:{0}, CommandType:{1}, OptionalAdministrativeResponseDataField1:{2}, OptionalAdministrativeResponseDataField2:{3}",
                                                      response.CommandResponse,
                                                      response.CommandType,
                                                      response.OptionalAdministrativeResponseDataField1,
                                                      response.OptionalAdministrativeResponseDataField2

                    );
            }            

            return administrativeResponse;

        }
    }
}
