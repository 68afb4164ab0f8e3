/*
 * Produces the signature for a get-points request. The three values are joined with '|', UTF-8
 * encoded and hashed with SHA-512. The hash is written as lowercase hex and then Base64 encoded.
 * The caller passes chain id, request id and API key, in that order.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Albeno.StartLife.Formats
{
    internal class LifeStartGetPointHashStringGenerator : ILifeStartHashStringGenerator
    {
        private readonly string buffer1, buffer2, buffer3;

        internal LifeStartGetPointHashStringGenerator(string buffer1, string buffer2, string buffer3)
        {
            this.buffer1 = buffer1;
            this.buffer2 = buffer2;
            this.buffer3 = buffer3;
        }

        public string MakeSignatureHash()
        {
            string fullhashstring;
            byte[] fullhashstringbuffer;
            SHA512 hashsha512 = SHA512.Create();
            byte[] hashsha512buffer;
            StringBuilder stringbuilder;
            byte[] stringbuilderbuffer;

            fullhashstring = string.Format("{0}|{1}|{2}", buffer1, buffer2, buffer3);
            fullhashstringbuffer = Encoding.UTF8.GetBytes(fullhashstring);

            hashsha512buffer = hashsha512.ComputeHash(fullhashstringbuffer);

            stringbuilder = new StringBuilder(128);
            foreach (byte item in hashsha512buffer)
            {
                stringbuilder.Append(item.ToString("x2"));
            };

            // Base64 runs over the 128 hex characters, not over the 64 raw hash bytes, so the
            // output is always 172 characters: ceil(128/3)*4 = 172.
            stringbuilderbuffer = Encoding.UTF8.GetBytes(stringbuilder.ToString());

            return Convert.ToBase64String(stringbuilderbuffer); //base64string
        }
    }
}
