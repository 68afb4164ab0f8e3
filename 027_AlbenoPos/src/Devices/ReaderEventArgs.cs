/*
 * Event data for a completed scan: the decoded text and, optionally, the delimiter bytes that
 * ended it, which BufferTrim strips from the end.
 */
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
        /// Trims trailing delimiter bytes as characters. All delimiter bytes are trimmed together.
        /// Example: delimiter {13,10} with "123\r\n"
        /// gives "123".
        /// </summary>
        public string BufferTrim
        {
            get
            {
                string pom = buffer;
                // Without a delimiter the text comes back unchanged. TrimEnd given an empty char
                // array trims whitespace instead, so an empty delimiter array strips trailing
                // spaces and line breaks.
                if (delimiter != null)
                {
                    char[] chars = new char[delimiter.Length];
                    int i = 0;
                    foreach (var item in delimiter)
                    {
                        // Each byte maps to the char with the same code, so bytes above 127 match
                        // Latin-1 characters, not UTF-8 sequences.
                        chars[i++] = (char)(item);
                    }
                    pom = buffer.TrimEnd(chars);
                }

                return pom;
            }
        }
    }
}
