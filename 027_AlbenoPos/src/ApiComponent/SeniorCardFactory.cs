/*
 * Chooses the card checker from the point's SeniorCardModel setting. The value 1 maps to OffLine,
 * 2 to OnLineOnly, 3 to OnLineAllowOffLine, and any other value to Null. Null and OffLine get
 * SeniorCardNull. The two online models read address, method name, timeout and token from the
 * point's static items and build a SeniorCardApi carrying the model.
 */
using Albeno.Pos.Hosts;
using System.Text;

namespace Albeno.Pos.ApiComponent
{
    internal class SeniorCardFactory
    {
        internal ISeniorCard Create(Host host)
        {
            int model = host.User.Point.StaticItems.GetInteger(StaticItemType.SeniorCardModel);
            SeniorCardModel senior = SeniorCardModel.Null;

            if (model == 1)
            {
                senior = SeniorCardModel.OffLine;
            }

            if (model == 2)
            {
                senior = SeniorCardModel.OnLineOnly;
            }

            if (model == 3)
            {
                senior = SeniorCardModel.OnLineAllowOffLine;
            }
            
            if (senior == SeniorCardModel.Null || senior == SeniorCardModel.OffLine)
            {
                return new SeniorCardNull();
            }

            string address = host.User.Point.StaticItems.GetString(StaticItemType.SeniorCardAddress);
            string get = host.User.Point.StaticItems.GetString(StaticItemType.SeniorCardGetCardMethod);
            int timeoutMs = host.User.Point.StaticItems.GetInteger(StaticItemType.SeniorCardTimeoutMs);
            string token = host.User.Point.StaticItemsStringBuilder.GetStringConcatenate(StaticItemTable.SeniorCardToken);

            // The token is logged as *** when it is non-empty and as an empty string otherwise, so
            // only its presence appears in the debug line.
            SCO.OnLogger.OnDebugLog(string.Format(
                "SeniorCardFactory -> SeniorCardApi: address: {0}, get: {1}, timeout: {2}, token: {3}, seniorCardModel: {4}", address, get, timeoutMs, string.IsNullOrEmpty(token) ? string.Empty : "***", senior));

            return new SeniorCardApi(address, get, timeoutMs, token, senior);
        }
    }
}
