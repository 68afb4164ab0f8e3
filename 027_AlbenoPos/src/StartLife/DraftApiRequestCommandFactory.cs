/*
 * Chooses the command for a draft's life start API request, using the first StartLife entry in the
 * draft's request list. The command runs only when the LifeStart host configuration is validated.
 * When there is no entry or the configuration is not validated, a DraftNullRequestCommand is
 * returned instead.
 */
namespace Albeno.Pos.StartLife
{
    using Albeno.Pos.ApiComponent;
    using Albeno.Pos.Hosts;
    using Albeno.Pos.ProfitApp;

    internal class DraftApiRequestCommandFactory
    {
        internal static IDraftApiRequestCommand Create(Draft draft, Host host)
        {
            DraftApiRequest startLife = draft.ApiRequestJsonList.GetFirstByType(DraftApiRequestJsonType.StartLife);
            if (startLife == null)
            {
                return new DraftNullRequestCommand();
            }

            HostConfiguration config = host.ConfigurationCollection.GetHostConfiguration(HostConfigurationType.LifeStart);

            if (config.Validated)
            {
                LifeStartConfigurator configurator = new LifeStartConfigurator(host, config);
                // The stored buffer of that entry is passed on with a configurator built from the
                // host and its configuration.
                return new DraftStartLifeRequestCommand(host, startLife.Buffer, configurator);
            }
            else
            {
                return new DraftNullRequestCommand();
            }            
        }
    }
}
