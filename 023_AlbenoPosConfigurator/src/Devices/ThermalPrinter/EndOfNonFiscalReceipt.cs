/*
 * Holds the title, timestamp and two printer byte sequences for the closing block of a non-fiscal
 * receipt. ReceiptFormatter writes TitleMode before the centred title and RegularMode after it.
 * The arrays are kept by reference.
 */
using System;

namespace Albeno.Pos.Configurator.Devices.ThermalPrinter
{
    class EndOfNonFiscalReceipt
    {
        private readonly string title;
        private readonly DateTime time;
        private readonly byte[] titleMode;
        private readonly byte[] regularMode;

        public EndOfNonFiscalReceipt(string title, DateTime time, byte[] titleMode, byte[] regularMode)
        {
            this.title = title;
            this.time = time;
            this.titleMode = titleMode;
            this.regularMode = regularMode;
        }

        public string Title
        {
            get { return title; }
        }

        public DateTime Time
        {
            get { return time; }
        }

        public byte[] TitleMode
        {
            get { return this.titleMode; }
        }

        public byte[] RegularMode
        {
            get { return this.regularMode; }
        }
    }
}
