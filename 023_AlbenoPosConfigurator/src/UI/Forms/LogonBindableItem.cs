/*
 * Provides the three logon modes, each a display name paired with its LogonType value. List
 * returns them as a new list on each call, in the order Local, Server Exclusive, Server. The items
 * cannot change after construction.
 */
using System.Collections.Generic;

using Albeno.Pos.Configuration;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class LogonBindableItem
    {
        private readonly string name;
        private readonly LogonType value;

        public LogonBindableItem(string name, LogonType value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public LogonType Value
        {
            get { return value; }
        }

        public static IList<LogonBindableItem> List()
        {
            IList<LogonBindableItem> list = new List<LogonBindableItem>();
            list.Add(new LogonBindableItem("Local", LogonType.Local));
            list.Add(new LogonBindableItem("Server Exclusive", LogonType.ServerExclusive));
            list.Add(new LogonBindableItem("Server", LogonType.Server));
 
            return list;
        }
    }
}
