using System;

namespace Albeno.Commons.Binary
{
    /// <summary>
    /// Provides methods for bitwise rotation.
    /// </summary>
    public interface IBitwiseRotator
    {
        /// <summary>
        /// Rotates 16-bit word to left.
        /// </summary>
        /// <param name="input">Word to be rotated.</param>
        /// <returns>Rotated word.</returns>
        UInt16 RotateLeft(UInt16 input);
        /// <summary>
        /// Rotates 16-bit word to left several times.
        /// </summary>
        /// <param name="input">Word to be rotated.</param>
        /// <param name="number">Number of rotations.</param>
        /// <returns>Rotated word.</returns>
        UInt16 RotateLeft(UInt16 input, byte number);
        /// <summary>
        /// Rotates 16-bit word to right.
        /// </summary>
        /// <param name="input">Word to be rotated.</param>
        /// <returns>Rotated word.</returns>
        UInt16 RotateRight(UInt16 input);
        /// <summary>
        /// Rotates 16-bit word to right several times.
        /// </summary>
        /// <param name="input">Word to be rotated.</param>
        /// <param name="number">Number of rotations.</param>
        /// <returns>Rotated word.</returns>
        UInt16 RotateRight(UInt16 input, byte number);
    }
}
