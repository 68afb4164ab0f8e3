/*
 * Supplies the baud rates offered for a fiscal device, each a text label paired with the integer
 * rate, chosen by the device name passed to List.
 */
using System;
using System.Collections.Generic;

namespace Albeno.Pos.Configurator.UI.Forms
{
    internal class FiscalBaudRatetBindableItem
    {
        private readonly string name;
        private readonly int value;

        public FiscalBaudRatetBindableItem(string name, int value)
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

        public static IList<FiscalBaudRatetBindableItem> List(string fiscalName)
        {
            IList<FiscalBaudRatetBindableItem> list = new List<FiscalBaudRatetBindableItem>();

            // The name is lower-cased before the comparison, so "FP600" also matches, and it must
            // not be null. For example, "fp600" gives 57600 then 19200, and any other name gives
            // 19200 then 38400.
            if (fiscalName.ToLower() == "fp600")
            {
                list.Add(new FiscalBaudRatetBindableItem("57600", 57600));
                list.Add(new FiscalBaudRatetBindableItem("19200", 19200));
            }
            else
            {
                list.Add(new FiscalBaudRatetBindableItem("19200", 19200));
                list.Add(new FiscalBaudRatetBindableItem("38400", 38400));
            }

            return list;
        }
    }

}
