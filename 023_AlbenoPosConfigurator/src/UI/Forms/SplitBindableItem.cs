/*
 * Pairs a text with a SplitType value, and List returns two choices, None and Split, the latter
 * described as splitting over 10 kg on scale barcodes.
 */
using System.Collections.Generic;

using Albeno.Pos.Configuration;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class SplitBindableItem
    {
        private readonly string name;
        private readonly SplitType value;

        public SplitBindableItem(string name, SplitType value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public SplitType Value
        {
            get { return value; }
        }

        /// <summary>
        /// Builds a new two-entry list on each call, and the 10 kg rule appears only in the text
        /// here, not in any value this class holds.
        /// </summary>
        public static IList<SplitBindableItem> List()
        {
            IList<SplitBindableItem> list = new List<SplitBindableItem>();

            list.Add(new SplitBindableItem("None", SplitType.None));
            list.Add(new SplitBindableItem("Split >10kg on Scales Barcode", SplitType.Split));

            return list;
        }
    }
}
