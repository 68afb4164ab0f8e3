/*
 * Collects text, single bytes and byte arrays as separate chunks in the order they are appended.
 * On demand it joins them into one contiguous array. Text becomes bytes at append time, using the
 * encoding fixed in the constructor, which is ASCII for the parameterless one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Albeno.Pos.Devices.ThermalPrinter
{
    internal class ByteArrayBuilder : IByteArrayBuilder
    {
        private readonly Encoding encoding;
        /// <summary>
        /// Chunks are kept exactly as appended. Nothing is concatenated until ToArray runs.
        /// </summary>
        private readonly IList<byte[]> appends;

        public ByteArrayBuilder() : this(Encoding.ASCII)
        {
        }

        public ByteArrayBuilder(Encoding encoding)
        {
            this.encoding = encoding;
            appends = new List<byte[]>();
        }

        public void Append(string text)
        {
            appends.Add(encoding.GetBytes(text));
        }

        public void Append(byte b)
        {
            appends.Add(new byte[] {b});
        }

        public void Append(byte[] bytes)
        {
            // The caller's array is stored by reference, so a later change to it appears in
            // ToArray.
            appends.Add(bytes);
        }

        public int Length
        {
            get { return GetLength(); }
        }

        /// <summary>
        /// Recomputed on every call by summing the chunk lengths. For example, chunks of 3, 1 and 5
        /// bytes give 9.
        /// </summary>
        private int GetLength()
        {
            int len = 0;
            foreach (var append in appends)
            {
                len += append.Length;
            }
            return len;
        }

        public byte[] ToArray()
        {
            // Allocates exactly the summed length, then copies each chunk at a running offset,
            // which keeps append order.
            byte[] dest = new byte[Length];

            int offset = 0;
            foreach (var append in appends)
            {
                Array.Copy(append, 0, dest, offset, append.Length);
                offset += append.Length;
            }
            return dest;
        }
    }
}
