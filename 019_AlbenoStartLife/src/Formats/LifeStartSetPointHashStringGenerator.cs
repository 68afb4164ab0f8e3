/*
 * Produces the signature for a set-points request over five values: chain id, bill number, total
 * amount, request id and API key. They are joined with '|', SHA-512 hashed over UTF-8, written as
 * 128 lowercase hex characters and then Base64 encoded.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Albeno.StartLife.Formats
{
    internal class LifeStartSetPointHashStringGenerator : ILifeStartHashStringGenerator
    {
        private readonly string buffer1, buffer2, buffer3, buffer4, buffer5;

        internal LifeStartSetPointHashStringGenerator(string buffer1, string buffer2, string buffer3, string buffer4, string buffer5)
        {
            this.buffer1 = buffer1;
            this.buffer2 = buffer2;
            this.buffer3 = buffer3;
            this.buffer4 = buffer4;
            this.buffer5 = buffer5;
        }

        public string MakeSignatureHash()
        {
            string fullhashstring;
            byte[] fullhashstringbuffer;
            SHA512 hashsha512 = SHA512.Create();
            byte[] hashsha512buffer;
            StringBuilder stringbuilder;
            byte[] stringbuilderbuffer;

            // Field order follows the constructor call in LifeStartSetPoints; changing the order
            // or the separator changes the hash.
            fullhashstring = string.Format("{0}|{1}|{2}|{3}|{4}", buffer1, buffer2, buffer3, buffer4, buffer5);
            fullhashstringbuffer = Encoding.UTF8.GetBytes(fullhashstring);

            hashsha512buffer = hashsha512.ComputeHash(fullhashstringbuffer);

            stringbuilder = new StringBuilder(128);
            foreach (byte item in hashsha512buffer)
            {
                stringbuilder.Append(item.ToString("x2"));
            };

            stringbuilderbuffer = Encoding.UTF8.GetBytes(stringbuilder.ToString());

            return Convert.ToBase64String(stringbuilderbuffer); //base64string
        }
    }
}
