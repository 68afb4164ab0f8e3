/*
 * Pairs a text with a ShutdownType value, and List returns three choices, None, Ask and Force,
 * each labelled in words rather than by enum name.
 */
using System.Collections.Generic;

using Albeno.Pos.Configuration;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class ShutdownBindableItem
    {
        private readonly string name;
        private readonly ShutdownType value;

        public ShutdownBindableItem(string name, ShutdownType value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public ShutdownType Value
        {
            get { return value; }
        }

        /// <summary>
        /// Builds a fresh list on each call, so a caller can change the result freely, with None
        /// always first.
        /// </summary>
        public static IList<ShutdownBindableItem> List()
        {
            IList<ShutdownBindableItem> list = new List<ShutdownBindableItem>();

            list.Add(new ShutdownBindableItem("None", ShutdownType.None));
            list.Add(new ShutdownBindableItem("Ask Shutdown", ShutdownType.Ask));
            list.Add(new ShutdownBindableItem("Force Shutdown", ShutdownType.Force));

            return list;
        }
    }
}
