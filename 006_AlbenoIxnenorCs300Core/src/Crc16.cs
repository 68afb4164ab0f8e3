/*
 * Computes a 16-bit check value of a ushort by repeated XOR reduction; ScaleManager uses it to
 * derive the second value of the checksum frame.
 */
using System;

namespace Albeno.Ixnenor.Cs300.Core
{
    internal class Crc16 : ICrc16
    {
        private const uint polynomial = 100003;

        #region ICrc16 Members

        public ushort Calculate(ushort input)
        {
            var xDivisor = polynomial * (uint)Math.Pow(2, 15);
            // Multiplying by 16^4 shifts the input 16 bits left, and 65535 × 65536 still fits in a
            // uint.
            var yDividend = input * (uint)Math.Pow(16, 4);

            for(int k = 31; k >= 0; k--)
            {
                if((yDividend / Math.Pow(2, k)) >= 1)
                {
                    yDividend = yDividend ^ xDivisor;
                }

                if ((xDivisor/2) < polynomial)
                    break;

                xDivisor = xDivisor / 2;
            }

            return (ushort)yDividend;
        }

        #endregion
    }
}
