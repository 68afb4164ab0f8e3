/*
 * Pairs a text with an integer baud rate, and List returns the reader rates 9600, 19200 and 33600,
 * each as both text and number.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class ReaderBaudRatetBindableItem
    {
        private readonly string name;
        private readonly int value;

        public ReaderBaudRatetBindableItem(string name, int value)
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
        /// Each call builds a fresh list, and each entry's text is its own number written out, so
        /// the two must be kept in step when a rate is added.
        /// </summary>
        public static IList<ReaderBaudRatetBindableItem> List()
        {
            IList<ReaderBaudRatetBindableItem> list = new List<ReaderBaudRatetBindableItem>();

            list.Add(new ReaderBaudRatetBindableItem("9600", 9600));
            list.Add(new ReaderBaudRatetBindableItem("19200", 19200));
            list.Add(new ReaderBaudRatetBindableItem("33600", 33600));

            return list;
        }
    }
}
