/*
 * Collects text, single bytes and byte arrays in order and joins them into one array when ToArray
 * is called. Text is encoded at append time with the builder's encoding, which is ASCII unless
 * another is passed.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Albeno.Pos.Configuration
{
    class ByteArrayBuilder : IByteArrayBuilder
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
            appends.Add(new byte[] {b});
        }

        public void Append(byte[] bytes)
        {   
            // The array is kept by reference, not copied, so changing it before ToArray changes
            // the output. A null array is accepted here but makes Length and ToArray throw.
            appends.Add(bytes);
        }

        public int Length
        {
            get { return GetLength(); }
        }

        private int GetLength()
        {
            int length = 0;

            foreach (byte[] builder in appends)
            {
                length += builder.Length;
            }

            return length;
        }

        public byte[] ToArray()
        {
            // Example: Append("AB") then Append(0x0A) gives a length of 3 and a result of 41 42
            // 0A, with the parts copied in the order they were appended.
            byte[] result = new byte[Length];

            int position = 0;

            foreach (byte[] builder in appends)
            {
                System.Array.Copy(builder, 0, result, position, builder.Length);
                position += builder.Length;
            }

            return result;
        }
    }
}
