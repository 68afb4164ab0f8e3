/*
 * Hashes a string of at most 8 ASCII characters with SHA-1 and returns the 20-byte digest as 40
 * lowercase hex characters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace Albeno.IngenicoBull
{
    internal  class HashCalculator : IHashCalculator
    {
        public string Calculate(string input)
        {
            // Longer input is rejected; null input fails at Length.
            if (input.Length > 8)
            {
                throw new ArgumentException("Argument is longer than 8 characters.", "input");
            }

            // Input is zero-padded into a fixed 9-byte buffer, so "AB" hashes 41 42 followed by
            // seven zero bytes.
            var buffer = new byte[9];
            Array.Copy(Encoding.ASCII.GetBytes(input), buffer, input.Length);

            var sha1 = new SHA1Managed();
            var calculated = sha1.ComputeHash(buffer);

            return Format(calculated);
        }

        private string Format(IEnumerable<byte> calculated)
        {
            var builder = new StringBuilder();
            foreach (var b in calculated)
            {
                builder.AppendFormat("{0:x2}", b);
            }

            return builder.ToString();
        }
    }
}
