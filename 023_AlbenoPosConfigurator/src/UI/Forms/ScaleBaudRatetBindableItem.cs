/*
 * Pairs a text with an integer baud rate, and List offers six scale rates from 1200 up to 33600.
 * Name and Value are fixed in the constructor.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class ScaleBaudRatetBindableItem
    {
        private readonly string name;
        private readonly int value;

        public ScaleBaudRatetBindableItem(string name, int value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public int Value
        {
            get { return value; }
        }

        /// <summary>
        /// Returns a new list on each call, ordered from the slowest rate to the fastest, and each
        /// entry's text repeats its number, as "4800" with 4800.
        /// </summary>
        public static IList<ScaleBaudRatetBindableItem> List()
        {
            IList<ScaleBaudRatetBindableItem> list = new List<ScaleBaudRatetBindableItem>();

            list.Add(new ScaleBaudRatetBindableItem("1200", 1200));
            list.Add(new ScaleBaudRatetBindableItem("2400", 2400));
            list.Add(new ScaleBaudRatetBindableItem("4800", 4800));
            list.Add(new ScaleBaudRatetBindableItem("9600", 9600));
            list.Add(new ScaleBaudRatetBindableItem("19200", 19200));
            list.Add(new ScaleBaudRatetBindableItem("33600", 33600));

            return list;
        }
    }
}
