/*
 * Immutable carrier for the closing block of a non-fiscal receipt: a title, a time and two byte
 * arrays, all fixed at construction and only read back through properties. The constructor keeps
 * the array references it is given, so a caller that changes those arrays afterwards changes what
 * TitleMode and RegularMode return.
 */
using System;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class EndOfNonFiscalReceipt
    {
        #region Variables

        private readonly string title;

        private readonly DateTime time;


        private readonly byte[] titleMode;

        private readonly byte[] regularMode;

        #endregion

        public EndOfNonFiscalReceipt(
            string title,
            DateTime time,
            byte[] titleMode,
            byte[] regularMode)
        {
            this.title = title;
            this.time = time;
            this.titleMode = titleMode;
            this.regularMode = regularMode;
        }

        #region Properties

        public string Title
        {
            get
            {
                return this.title;
            }
        }

        public DateTime Time
        {
            get
            {
                return this.time;
            }
        }

        public byte[] TitleMode
        {
            get
            {
                return this.titleMode;
            }
        }

        public byte[] RegularMode
        {
            get
            {
                return this.regularMode;
            }
        }

        #endregion
    }
}
