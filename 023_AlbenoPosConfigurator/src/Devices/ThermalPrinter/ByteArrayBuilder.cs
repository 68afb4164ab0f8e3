/*
 * Collects text and byte pieces in the order they are appended and joins them into one array. Text
 * is encoded when it is appended, by default with ASCII, where each character above 127 becomes
 * '?'. Length adds up the pieces' sizes each time it is read, and ToArray uses it to size the
 * result before copying each piece in order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Albeno.Pos.Configurator.Devices.ThermalPrinter
{
    internal class ByteArrayBuilder : IByteArrayBuilder
    {
        private readonly Encoding encoding;
        private readonly IList<byte[]> appends;

        public ByteArrayBuilder() : this(Encoding.ASCII)
        {
        }

        public ByteArrayBuilder(Encoding encoding)
        {
            this.encoding = encoding;
            this.appends = new List<byte[]>();
        }

        public void Append(string text)
        {
            appends.Add(encoding.GetBytes(text));
        }

        public void Append(byte b)
        {
            appends.Add(new[] { b });
        }

        public void Append(byte[] bytes)
        {
            // The caller's array is kept by reference, not copied, so later changes to it show up
            // in ToArray.
            appends.Add(bytes);
        }

        public int Length
        {
            get { return this.GetLength(); }
        }

        private int GetLength()
        {
            var length = 0;

            foreach (var bytes in appends)
            {
                length += bytes.Length;
            }

            return length;
        }

        public byte[] ToArray()
        {
            // For example, appending "AB" and then the byte 0x1B gives a length of 3 and the
            // output 'A', 'B', 0x1B.
            var bytes = new byte[this.Length];
            var index = 0;

            foreach (var append in appends)
            {
                Array.Copy(append, 0, bytes, index, append.Length);
                index += append.Length;
            }

            return bytes;
        }
    }
}
