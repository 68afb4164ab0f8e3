/*
 * Immutable pair of start and end times. FormatReport prints From, then To, each on its own line.
 * Nothing checks that From precedes To.
 */
using System;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    class Period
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
