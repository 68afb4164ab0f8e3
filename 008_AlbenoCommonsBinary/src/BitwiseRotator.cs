using System;

namespace Albeno.Commons.Binary
{
    /// <summary>
    /// Provides methods for bitwise rotation.
    /// </summary>
    public class BitwiseRotator : IBitwiseRotator
    {
        /// <summary>
        /// Rotates 16-bit word to left.
        /// </summary>
        /// <param name="input">Word to be rotated.</param>
        /// <returns>Rotated word.</returns>
        public UInt16 RotateLeft(UInt16 input)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat(
                    "Rotating {0:X} once to the left.",
                    input);
            // Bit 15 is the bit that falls off the top, so it is moved to bit 0. For example,
            // 0x8001 becomes 0x0003.
            var bufferBit = (UInt16)((input & 0x8000) >> 15);
            // The shift is done in int, and the cast back to UInt16 drops the bit pushed above bit
            // 15.
            UInt16 result = (UInt16)((input << 1) | bufferBit);
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat(
                    "Rotated value: {0:X}.",
                    result);

            return result;
        }
        /// <summary>
        /// Rotates 16-bit word to left several times.
        /// </summary>
        /// <param name="input">Word to be rotated.</param>
        /// <param name="number">Number of rotations.</param>
        /// <returns>Rotated word.</returns>
        public UInt16 RotateLeft(UInt16 input, byte number)
        {
            // Logging is checked first so no formatting work is done when info logging is off.
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat(
                     "Rotating {0:X} {1} times to the left.",
                     input,
                     number);

            // A rotation by 16 returns the same word, so only the remainder matters. For example,
            // 18 acts as 2. When the remainder is 0, the mask stays 0 and the input is returned
            // unchanged.
            number %= 16;
            UInt16 mask = 0;
            // This builds a mask of the top "number" bits. For example, number 4 gives 0xF000.
            for (int i = 16 - number; i < 16; i++)
                mask += (UInt16)Math.Pow(2, i);

            // The top bits are brought down to the low end. For example, 0x1234 rotated by 4 gives
            // 0x1 here and 0x2341 as the result.
            UInt16 bufferBits = (UInt16)((input & mask) >> (16 - number));
            UInt16 result = (UInt16)((input << number) | bufferBits);

            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat(
                    "Rotated value: {0:X}.",
                    result);

            return result;
        }
        /// <summary>
        /// Rotates 16-bit word to right.
        /// </summary>
        /// <param name="input">Word to be rotated.</param>
        /// <returns>Rotated word.</returns>
        public UInt16 RotateRight(UInt16 input)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat(
                    "Rotating {0:X} once to the right.",
                    input);

            // Bit 0 falls off the bottom, so it is moved to bit 15. For example, 0x0003 becomes
            // 0x8001.
            var bufferBit = (UInt16)((input & 0x1) << 15);
            UInt16 result = (UInt16)((input >> 1) | bufferBit);

            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat(
                    "Rotated value: {0:X}.",
                    result);

            return result;
        }
        /// <summary>
        /// Rotates 16-bit word to right several times.
        /// </summary>
        /// <param name="input">Word to be rotated.</param>
        /// <param name="number">Number of rotations.</param>
        /// <returns>Rotated word.</returns>
        public UInt16 RotateRight(UInt16 input, byte number)
        {
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat(
                     "Rotating {0:X} {1} times to the right.",
                     input,
                     number);

            // Only the remainder after dividing by 16 matters. A remainder of 0 leaves the mask at
            // 0 and returns the input unchanged.
            number %= 16;
            UInt16 mask = 0;
            // This builds a mask of the low "number" bits. For example, number 4 gives 0x000F.
            for (int i = number - 1; i >= 0; i--)
                mask += (UInt16)Math.Pow(2, i);

            // The low bits are moved to the top. For example, 0x1234 rotated by 4 gives 0x4000
            // here and 0x4123 as the result.
            UInt16 bufferBits = (UInt16)((input & mask) << (16 - number));
            UInt16 result = (UInt16)((input >> number) | bufferBits);

            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat(
                    "Rotated value: {0:X}.",
                    result);

            return result;
        }
    }
}
