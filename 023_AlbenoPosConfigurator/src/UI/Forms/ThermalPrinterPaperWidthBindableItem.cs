/*
 * Pairs a text with a ThermalPrinterPaperWidth value, and List returns the two widths Size80 and
 * Size57, each labelled with its own enum member name.
 */
using System.Collections.Generic;

using Albeno.Pos.Configuration;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class ThermalPrinterPaperWidthBindableItem
    {
        private readonly string name;
        private readonly ThermalPrinterPaperWidth value;

        public ThermalPrinterPaperWidthBindableItem(string name, ThermalPrinterPaperWidth value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public ThermalPrinterPaperWidth Value
        {
            get { return value; }
        }

        /// <summary>
        /// Builds a new list on each call with Size80 first, and the texts copy the enum names by
        /// hand, so renaming a member leaves the shown text unchanged.
        /// </summary>
        public static IList<ThermalPrinterPaperWidthBindableItem> List()
        {
            IList<ThermalPrinterPaperWidthBindableItem> list = new List<ThermalPrinterPaperWidthBindableItem>();

            list.Add(new ThermalPrinterPaperWidthBindableItem("Size80", ThermalPrinterPaperWidth.Size80));
            list.Add(new ThermalPrinterPaperWidthBindableItem("Size57", ThermalPrinterPaperWidth.Size57));

            return list;
        }
    }
}
