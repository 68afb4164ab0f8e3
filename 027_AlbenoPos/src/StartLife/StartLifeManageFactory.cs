/*
 * Returns a working card manager only when the host's LifeStart configuration passes validation,
 * and a null-object manager otherwise, so callers need no configuration check of their own.
 */
using Albeno.Pos.Hosts;
using Albeno.Pos.ProfitApp;
using Albeno.Pos.StartLife;
using Albeno.Pos.UI.Controls;
using Albeno.StartLife.Configurations;

namespace Albeno.Pos.StartLife
{
    class StartLifeManageFactory
    {
        internal static IStartLifeManage Create(Host host, Shortcuts shorts)
        {
            HostConfiguration config = host.ConfigurationCollection.GetHostConfiguration(HostConfigurationType.LifeStart);
            if (config.Validated)
            {
                var configuration = new LifeStartConfigurator(host, config);
                return new StartLifeManage(host, shorts, configuration);
            }

            return new StartLifeManageNull();
        }  
    }
}
