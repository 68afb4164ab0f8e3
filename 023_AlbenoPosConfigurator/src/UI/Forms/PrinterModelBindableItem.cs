/*
 * Provides the selectable printer models, each a display name paired with its model code. List
 * builds a new list of twenty entries on every call, mostly grouped by country, with online
 * fiscalization as the last entry.
 */
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class PrinterModelBindableItem
    {
        private readonly string name;
        private readonly string value;

        public PrinterModelBindableItem(string name, string value)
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

        /// <summary>
        /// Codes keep their case as written, for example "fp550mk_V2" and "TMSRB".
        /// FiscalBaudRatetBindableItem.List lower-cases its argument before testing for "fp600",
        /// the third entry's code, so case does not matter there.
        /// </summary>
        public static IList<PrinterModelBindableItem> List()
        {
            IList<PrinterModelBindableItem> list = new List<PrinterModelBindableItem>();
            list.Add(new PrinterModelBindableItem("Serbia FP150", "fp150"));
            list.Add(new PrinterModelBindableItem("Serbia GP550", "gp550"));
            list.Add(new PrinterModelBindableItem("Serbia FP600", "fp600"));
            list.Add(new PrinterModelBindableItem("Serbia FP550+", "fp550+"));
            list.Add(new PrinterModelBindableItem("Serbia FP200", "fp200"));
            // The Montenegro entries add cg to the model code and the Macedonia entries add mk, so
            // their codes differ from Serbia codes with the same model number, such as fp550cg
            // next to fp550+.
            list.Add(new PrinterModelBindableItem("Montenegro FP700", "fp700cg"));
            list.Add(new PrinterModelBindableItem("Montenegro FP550 [fw 2.10]", "fp550cg"));
            list.Add(new PrinterModelBindableItem("Montenegro FP160 [fw 1.60]", "fp160cg"));
            list.Add(new PrinterModelBindableItem("Montenegro FP200 [fw 2.00]", "fp200cg"));
            list.Add(new PrinterModelBindableItem("Serbia EPSON TM-T260F [fw 2.00+]", "fpe200"));
            list.Add(new PrinterModelBindableItem("BH(RS) Professional [fw 1.00]", "fp100bhrs"));
            list.Add(new PrinterModelBindableItem("BH(RS) F-LINK Provider", "fpflinkbhrs"));
            list.Add(new PrinterModelBindableItem("Epson TM-88", "tm88"));
            list.Add(new PrinterModelBindableItem("Macedonia FP550", "fp550mk"));
            list.Add(new PrinterModelBindableItem("Macedonia FP700", "fp700mk"));
            list.Add(new PrinterModelBindableItem("Macedonia FX-1300 DAVID", "fx1300mk"));
            list.Add(new PrinterModelBindableItem("Macedonia FP550 V2", "fp550mk_V2"));
            list.Add(new PrinterModelBindableItem("NCR 7199", "NCR7199"));
            list.Add(new PrinterModelBindableItem("Datecs EP-700", "EP700"));
            list.Add(new PrinterModelBindableItem("Online fiscalization (RS)", "TMSRB"));
            return list;
        }
    }
}
