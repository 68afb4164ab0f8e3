using System;
using System.IO.Ports;
using Albeno.Displays.Ocd.Client;

namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Customer display (2 x 20) hanging in series on an NCR printer's serial line. As in NCR7199,
    /// ESC = 2 hands what follows to the display and ESC = 1 gives the line back to the printer;
    /// every change sends the whole 40-character screen.
    /// </summary>
    internal class DisplaySeriesNcr : IDisplay, IDisplayInfo
    {
        private const int columns = 20;
        private const int rows = 2;

        private readonly SerialPort port;
        private readonly string[] lines = { new string(' ', columns), new string(' ', columns) };

        internal DisplaySeriesNcr(int port)
        {
            this.port = new SerialPort(string.Format("COM{0}", port), 9600, Parity.None, 8, StopBits.One);
        }

        public int Columns
        {
            get { return columns; }
        }

        public int Rows
        {
            get { return rows; }
        }

        public IDisplayInfo Info
        {
            get { return this; }
        }

        public void Clear()
        {
            lines[0] = lines[1] = new string(' ', columns);
            Send();
        }

        /// <summary>
        /// Lines are 1 and 2; longer text is cut at 20 characters.
        /// </summary>
        public void ShowLine(int lineNumber, string text)
        {
            text = text ?? string.Empty;
            lines[lineNumber - 1] = (text.Length > columns ? text.Substring(0, columns) : text).PadRight(columns);
            Send();
        }

        public void ClearLine(int lineNumber)
        {
            ShowLine(lineNumber, string.Empty);
        }

        /// <summary>
        /// A display that cannot be reached leaves the till running: the failure is only logged.
        /// </summary>
        private void Send()
        {
            try
            {
                if (!port.IsOpen)
                {
                    port.Open();
                }
                port.Write(new byte[] { 0x1B, 0x3D, 0x02 }, 0, 3);
                port.Write(lines[0] + lines[1]);
                port.Write(new byte[] { 0x1B, 0x3D, 0x01 }, 0, 3);
            }
            catch (Exception exception)
            {
                Logger.Log.Warn("NCR customer display is not reachable.", exception);
            }
        }
    }
}
