/*
 * Chooses which IBackOnApiManage implementation handles a return.
 */
using System.Text;
using System.Data.SqlClient;
using Albeno.Pos.Devices;
using Albeno.StartLife.Manage;
using Albeno.Pos.Hosts;
using Albeno.Pos.ApiComponent;
using Albeno.Pos.ProfitApp;

namespace Albeno.Pos.StartLife
{
    internal class BackOnApiManager
    {
        /// <summary>
        /// If the LifeStart host configuration is not validated, BackOnApiManageNull is returned.
        /// If it is validated and the insert helper holds a non-empty StartLife transaction id, the
        /// backs go through BackOnApiManageBacks; with an empty or null id,
        /// BackOnApiManageRefundOnReceipt is used instead.
        /// </summary>
        internal static IBackOnApiManage Create(BacksOnInsertApiItemCollection insertHelper, SqlCommand command, Host host, BackCollection backs)
        {
            HostConfiguration hostConfig = host.ConfigurationCollection.GetHostConfiguration(HostConfigurationType.LifeStart);
            if (hostConfig.Validated)
            {
                string startLifeTransactionId = insertHelper.GetString(BacksOnInsertApiType.StartLife);
                if (!string.IsNullOrEmpty(startLifeTransactionId))
                {
                    LifeStartConfigurator config = new LifeStartConfigurator(host, hostConfig);
                    return new BackOnApiManageBacks(insertHelper, command, host, backs, config);
                }
                return new BackOnApiManageRefundOnReceipt(insertHelper);
            }
            return new BackOnApiManageNull();
        }
    }
}
