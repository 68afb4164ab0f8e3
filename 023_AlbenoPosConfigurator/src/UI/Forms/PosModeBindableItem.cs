/*
 * Pairs a display label with a PosModeType for binding a POS mode selector. List builds a new list
 * on each call.
 */
using System.Collections.Generic;
using Albeno.Pos.Configuration;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class PosModeBindableItem
    {
        private readonly string name;
        private readonly PosModeType value;

        public PosModeBindableItem(string name, PosModeType value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public PosModeType Value
        {
            get
            {
                return value;
            }
        }

        public static IList<PosModeBindableItem> List()
        {
            IList<PosModeBindableItem> list = new List<PosModeBindableItem>();
            // The order added here is the order the entries appear in, with Touch Screen first and
            // Keyboard second.
            list.Add(new PosModeBindableItem("Touch Screen", PosModeType.TouchScreen));
            list.Add(new PosModeBindableItem("Keyboard", PosModeType.Keyboard));
            return list;
        }
    }
}
