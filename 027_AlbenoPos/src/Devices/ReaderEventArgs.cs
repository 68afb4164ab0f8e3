using System;

namespace Albeno.Pos.Devices
{
    internal class ReaderEventArgs : EventArgs
    {
        private readonly string buffer;
        private byte[] delimiter;

        public ReaderEventArgs(string buffer)
        {
            this.buffer = buffer;
        }

        public ReaderEventArgs(string buffer, byte[] delimiter)
        {
            this.buffer = buffer;
            this.delimiter = delimiter;
        }

        public string Buffer
        {
            get { return buffer; }
        }
        /// <summary>
        /// Trims trailing delimiter bytes as characters. Each pass starts again from buffer, so
        /// only the last delimiter byte takes effect. Example: delimiter {13,10} with "123\r\n"
        /// gives "123\r".
        /// </summary>
        public string BufferTrim
        {
            get
            {
                string pom = buffer;
                if (delimiter != null)
                {
                    foreach (var item in delimiter)
                    {
                        pom = buffer.TrimEnd(new char[] { (char)(item) });
                    }
                }

                return pom;
            }
        }
    }
}
