/*
 * Looks up a card's current state on the remote service and returns it as a LifeStartResponse.
 * LifeStartResult generates a new request id and fills the request with the chain id from
 * configuration plus the shop id, shop name and POS number from the host. It then runs
 * LifeStartGetPointsManagers synchronously and converts the result, tagged with the card number
 * that was sent.
 */
using System;
using System.Text;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Controls;
using Albeno.StartLife;
using Albeno.StartLife.Configurations;
using Albeno.StartLife.Formats;
using Albeno.StartLife.Members;
using Albeno.StartLife.Enums;
using Albeno.StartLife.Manage;

namespace Albeno.Pos.StartLife
{
    class LifeStartGetPointsRequest
    {
        private readonly Host host;
        private readonly ILifeStartConfiguration lifeStartConfiguration;
        private readonly IApiKeyDataProvider provider;

        internal LifeStartGetPointsRequest(Host host, LifeStartConfigurator config)
        {
            this.host = host;
            lifeStartConfiguration = config.LifeStartConfiguration;
            provider = config.ApiKeyProvider;
        }

        internal LifeStartResponse LifeStartResult(string bufferCodeNo)
        {
            // Each lookup gets a freshly generated id, whereas set-points requests reuse the
            // buffer's Tag as their id.
            var batchId = new RequestIdStartLife().Generate();

            var child = new ChildParameters { cardno = bufferCodeNo };

            // The type is fully qualified because this class has the same name as the request type
            // in the Members namespace.
            var parameters = new Albeno.StartLife.Members.LifeStartGetPointsRequest
                                    {
                                        requestid = batchId,
                                        chainid = lifeStartConfiguration.ChainId,
                                        shopid = host.User.Point.Sector.Id,
                                        shopname = host.User.Point.Sector.Name,
                                        posno = host.PosNumber,
                                        parameters = child
                                    };
            var lifeStartGetPointsRequest = new LifeStartGetPointsManagers(parameters, lifeStartConfiguration, provider);
            var results = lifeStartGetPointsRequest.Results();
            return LifeStartResponseConverter.Convert(results, bufferCodeNo);
        }
    }
}
