/*
 * Supplies the serial port choices bound into the port combo boxes. Each item pairs a display name
 * with the port number written to configuration.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class PortBindableItem
    {
        internal static readonly int comPortMaxValue = 20;
        private readonly String name;
        private readonly int value;

        public PortBindableItem(String name, int value)
        {
            this.name = name;
            this.value = value;
        }

        public String Name
        {
            get
            {
                return this.name;
            }
        }

        public int Value
        {
            get
            {
                return this.value;
            }
        }

        public static IList<PortBindableItem> List()
        {

            IList<PortBindableItem> portsBindableItem = new List<PortBindableItem>();

            // Builds COM1 through COM20 with values 1 through 20; for example, i = 3 gives the
            // name COM3 and the value 3. No item has the value 0.
            for (int i = 1; i <= comPortMaxValue; i++)
            {
                portsBindableItem.Add(new PortBindableItem(String.Format("COM{0}", i), i));
            }
            return portsBindableItem;
        }
    }
}
