/*
 * Derives receipt column widths from the printer's paper width: under 40 the row is 30 characters
 * split 20 and 10, from 40 up it is 40 split 20 and 20, and the line formatter gets the left width
 * and row width.
 */
using Albeno.Pos.Devices.ThermalPrinter;

namespace Albeno.Pos
{
    class FiscalPadWidth : IFiscalPadWidth
    {
        private Formatter formatter;
        private int rowWidth = 30;
        private int leftWidth = 20;
        private int rightWidth = 10;
        internal FiscalPadWidth(int baseWidth)
        {
            if (baseWidth >= 40)
            {
                rowWidth = 40;
                leftWidth = 20;
                rightWidth = 20;
            }

            formatter = new Formatter(leftWidth, rowWidth);
        }
        public int RowWidth
        {
            get
            { return rowWidth; }
        }
        public int LeftWidth
        {
            get
            { return leftWidth; }
        }
        public int RightWidth
        {
            get
            { return rightWidth; }
        }
        public Formatter LineFormatter
        {
            get
            { return formatter; }
        }
    }
}
