/*
 * Collects text and bytes as separate chunks and joins them in append order only when ToArray is
 * called. Text is encoded with the encoding given at construction, ASCII by default.
 */
using System.Collections.Generic;
using System.Text;

namespace ESIR_API.Print
{
    internal class ByteArrayBuilder : IByteArrayBuilder
    {
        private readonly Encoding encoding;

        /// <summary>
        /// Chunks are stored as given: Append(byte[]) keeps the caller's array, so changes to it
        /// before ToArray show up in the result.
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
            appends.Add(new[]{b});
        }

        public void Append(byte[] bytes)
        {
            appends.Add(bytes);
        }


        /// <summary>
        /// Recomputed on every read by summing the chunk lengths.
        /// </summary>
        public int Length
        {
            get{ return GetLength();}
        }
        
        private int GetLength()
        {
            int length = 0;
            foreach (byte[] @byte in appends)
            {
                length += @byte.Length;
            }
            return length;
        }
        
        public byte[] ToArray()
        {
            // For example, chunks {1,2} and {3} give Length 3; the first is copied to offset 0 and
            // the second to offset 2.
            byte[] joined = new byte[Length];
            int i = 0;
            foreach (byte[] @byte in appends)
            {
                System.Array.Copy(@byte, 0, joined, i, @byte.Length);
                i += @byte.Length;
            }
            return joined;
        }
    }
}
