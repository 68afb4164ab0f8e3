/*
 * Pairs a readable text with a SessionCloseType value, and List returns the three choices None,
 * OpenDrawer and OpenDrawerAndPrintDocument.
 */
using System.Collections.Generic;

using Albeno.Pos.Configuration;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class SessionCloseBindableItem
    {
        private readonly string name;
        private readonly SessionCloseType value;

        public SessionCloseBindableItem(string name, SessionCloseType value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public SessionCloseType Value
        {
            get { return value; }
        }

        /// <summary>
        /// Builds a new list on each call with None first, and the text is free wording rather than
        /// the enum member name, as "Open Drawer" for OpenDrawer shows.
        /// </summary>
        public static IList<SessionCloseBindableItem> List()
        {
            IList<SessionCloseBindableItem> list = new List<SessionCloseBindableItem>();

            list.Add(new SessionCloseBindableItem("None", SessionCloseType.None));
            list.Add(new SessionCloseBindableItem("Open Drawer", SessionCloseType.OpenDrawer));
            list.Add(new SessionCloseBindableItem("Open Drawer, Print Document", SessionCloseType.OpenDrawerAndPrintDocument));

            return list;
        }
    }
}
