/*
 * Provides the two choices for where an EFT receipt is printed, each a readable name paired with a
 * string code: "0" prints through the fiscal printer and "1" through the terminal. List returns a
 * new list on each call, and the items cannot change after construction.
 */
using System.Collections.Generic;

using Albeno.Pos.Configuration;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class EftPrintFlagConfigurationTypeBindableItem
    {
        private readonly string name;
        private readonly string value;

        public EftPrintFlagConfigurationTypeBindableItem(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }

        public static IList<EftPrintFlagConfigurationTypeBindableItem> List()
        {
            IList<EftPrintFlagConfigurationTypeBindableItem> list = new List<EftPrintFlagConfigurationTypeBindableItem>();
            list.Add(new EftPrintFlagConfigurationTypeBindableItem("Print via printer (fiscal)", "0"));
            list.Add(new EftPrintFlagConfigurationTypeBindableItem("Print via EFT (terminal)", "1"));

            return list;
        }
    }
}
