/*
 * Lists the self-checkout models offered in the SCO model combo, with the same string used as both
 * name and value. TOSHIBA comes first, so it is the default when no model is stored.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class ScoModelBindableItem
    {
        private readonly string name;
        private readonly string value;

        public ScoModelBindableItem(string name, string value)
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

        public string Value
        {
            get
            {
                return value;
            }
        }

        public static IList<ScoModelBindableItem> List()
        {
            IList<ScoModelBindableItem> list = new List<ScoModelBindableItem>();
            // These values must match the case labels in comboReaderScoModel_SelectedIndexChanged
            // exactly; a value written differently falls to its default branch.
            list.Add(new ScoModelBindableItem("TOSHIBA", "TOSHIBA"));
            list.Add(new ScoModelBindableItem("NCR", "NCR"));
            return list;
        }
    }
}
