/*
 * Fiscal configuration setup that does nothing and always reports false.
 */
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Devices
{
    internal class ConfigurationSetupFiscalNull : IConfigurationSetup
    {
        public bool Setup()
        {
            return false;
        }
    }
}
