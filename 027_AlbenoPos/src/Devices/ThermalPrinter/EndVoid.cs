using System;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    /// <summary>
    /// Data for the footer of a voided receipt: the void text, time and the raw printer mode bytes
    /// for the title and regular text.
    /// </summary>
    internal class EndVoid
    {
        #region Variables

        private readonly string text;

        private readonly DateTime time;

        private readonly byte[] titleMode;

        private readonly byte[] regularMode;

        #endregion

        public EndVoid(
            string text,
            DateTime time,
            byte[] titleMode,
            byte[] regularMode)
        {
            this.text = text;
            this.time = time;
            this.titleMode = titleMode;
            this.regularMode = regularMode;
        }

        #region Properties

        public string Text
        {
            get
            {
                return this.text;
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
