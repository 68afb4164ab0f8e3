/*
 * Runs the StartLife step of a return of backs. ExecuteErrors builds a BacksOnStartLife from the
 * stored backs, configuration and host, then has it run BacksHost with the insert helper and the
 * SQL command.
 */
using System.Data.SqlClient;
using Albeno.Pos.Hosts;
using Albeno.Pos.Devices;
using Albeno.StartLife.Manage;
using Albeno.Pos.ApiComponent;

namespace Albeno.Pos.StartLife
{
    internal class BackOnApiManageBacks : IBackOnApiManage
    {
        private BacksOnInsertApiItemCollection insertHelper;
        private SqlCommand command;
        private LifeStartConfigurator config;
        private Host host;
        private BackCollection backs;

        internal BackOnApiManageBacks(BacksOnInsertApiItemCollection insertHelper, SqlCommand command, Host host, BackCollection backs, LifeStartConfigurator config)
        {
            this.insertHelper = insertHelper;
            this.command = command;
            this.host = host;
            this.backs = backs;
            this.config = config;
        }
        public Errors ExecuteErrors()
        {
            BacksOnStartLife backsOnRequest = new BacksOnStartLife(backs, config, host);
            Errors err = backsOnRequest.BacksHost(insertHelper, command);
            // A failure is returned with Ptr set to -36; a null result means the request went
            // through.
            if (err != null)
            {
                err.Ptr = -36;
                return err;
            }
            return null;
        }
    }
}
