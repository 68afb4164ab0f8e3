/*
 * Builds the service configuration and API key provider once, and the request classes then share
 * them. Credentials, URL and timeout come from the host configuration, while the chain id is read
 * from the point's static items and converted to short.
 */
using System;
using System.Text;
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;
using Albeno.StartLife.Configurations;
using Albeno.StartLife.Manage;

namespace Albeno.Pos.StartLife
{
    class LifeStartConfigurator
    {
        private readonly ILifeStartConfiguration configuration;
        private readonly IApiKeyDataProvider provider;

        internal LifeStartConfigurator(Host host, HostConfiguration config)
        {
            configuration = new LifeStartConfiguration(config.UserName, config.PassWord, config.PrimaryUrl, config.TimeOutMillisec, SCO.Converter.Convert2Short(host.User.Point.StaticItems.GetString(StaticItemType.StartLifeChainId)));
            provider = new ApiKeyDataProvider();
        }

        internal ILifeStartConfiguration LifeStartConfiguration
        {
            get { return configuration; }
        }

        internal IApiKeyDataProvider ApiKeyProvider 
        {
            get { return provider; }
        }

    }
}
