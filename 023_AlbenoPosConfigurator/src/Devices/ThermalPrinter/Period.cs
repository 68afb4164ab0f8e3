/*
 * Holds a report's date range, which FormatReport prints on two lines. Nothing here checks that
 * From is not later than To.
 */
using System;

namespace Albeno.Pos.Configurator.Devices.ThermalPrinter
{
    internal class Period
    {
        private readonly DateTime from;
        private readonly DateTime to;

        public Period(DateTime from, DateTime to)
        {
            this.from = from;
            this.to = to;
        }

        public DateTime From
        {
            get { return from; }
        }

        public DateTime To
        {
            get { return to; }
        }
    }
}
