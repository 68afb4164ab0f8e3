/*
 * Pairs a fixed text with a ProtocolType value, and List returns the three supported pairs. Name
 * and Value are read-only and set once in the constructor.
 */
using System.Collections.Generic;

using Albeno.Pos.Configuration;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class ProtocolTypeBindableItem
    {
        private readonly string name;
        private readonly ProtocolType value;

        public ProtocolTypeBindableItem(string name, ProtocolType value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public ProtocolType Value
        {
            get { return value; }
        }

        /// <summary>
        /// Builds a new, changeable list on every call, in the order Base, Ncr, Epson, so a caller
        /// that edits it does not affect later calls.
        /// </summary>
        public static IList<ProtocolTypeBindableItem> List()
        {
            IList<ProtocolTypeBindableItem> list = new List<ProtocolTypeBindableItem>();

            list.Add(new ProtocolTypeBindableItem("Base", ProtocolType.Base));
            list.Add(new ProtocolTypeBindableItem("Ncr", ProtocolType.Ncr));
            list.Add(new ProtocolTypeBindableItem("Epson", ProtocolType.Epson));

            return list;
        }
    }
}
