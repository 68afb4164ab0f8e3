/*
 * Keeps appended strings, single bytes and byte arrays as separate chunks in call order and joins
 * them in ToArray; strings are encoded when appended, using the encoding set at construction,
 * which is ASCII by default.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ESIR_API.Print
{
    internal class ByteArrayBuilder : IByteArrayBuilder
    {
        private readonly Encoding encoding;
        private readonly IList<byte[]> appends;

        /// <summary>
        /// Uses ASCII encoding.
        /// </summary>
        public ByteArrayBuilder()
            : this(Encoding.ASCII)
        {
        }

        public ByteArrayBuilder(Encoding encoding)
        {
            this.encoding = encoding;
            this.appends = new List<byte[]>();
        }

        public void Append(string text)
        {
            // With the ASCII encoding, characters outside ASCII are encoded as '?' at this point.
            appends.Add(encoding.GetBytes(text));
        }

        public void Append(byte b)
        {
            appends.Add(new byte[] { b });
        }

        public void Append(byte[] bytes)
        {
            // Stores the caller's array itself, so changes made to it before ToArray appear in the
            // output.
            appends.Add(bytes);
        }

        public int Length
        {
            get
            {
                return GetLength();
            }
        }

        private int GetLength()
        {
            int stringLength = 0;
            foreach (byte[] bytes in this.appends)
            {
                stringLength += bytes.Length;
            }
            return stringLength;
        }

        public byte[] ToArray()
        {
            // The total is summed first so that only one array is allocated; chunks of 3 and 2
            // bytes are copied at offsets 0 and 3 into a 5-byte result.
            var length = this.Length;
            byte[] total = new byte[length];
            var counter = 0;
            foreach (byte[] bytes in this.appends)
            {
                Array.Copy(bytes, 0, total, counter, bytes.Length);
                counter += bytes.Length;
            }
            return total;
        }
    }
}
