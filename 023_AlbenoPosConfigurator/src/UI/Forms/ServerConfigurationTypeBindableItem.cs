/*
 * Provides the two ways of reaching the server, each a display name paired with a string code:
 * "sql" for SQL Server and "webservice" for the web service. List builds them anew on each call,
 * and each item cannot change after construction.
 */
using System.Collections.Generic;

using Albeno.Pos.Configuration;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class ServerConfigurationTypeBindableItem
    {
        private readonly string name;
        private readonly string value;

        public ServerConfigurationTypeBindableItem(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }

        public static IList<ServerConfigurationTypeBindableItem> List()
        {
            IList<ServerConfigurationTypeBindableItem> list = new List<ServerConfigurationTypeBindableItem>();
            list.Add(new ServerConfigurationTypeBindableItem("SQL server", "sql"));
            list.Add(new ServerConfigurationTypeBindableItem("Ep signal - web servis", "webservice"));

            return list;
        }
    }
}
