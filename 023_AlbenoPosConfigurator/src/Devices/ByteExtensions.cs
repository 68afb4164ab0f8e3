namespace Albeno.Pos.Configurator.Devices {
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// Utility class used to facilitate working with bits of bytes.
    /// </summary>
    internal static class ByteExtensions {
        /// <summary>
        /// Evaluate whether bit is set to one
        /// </summary>
        internal static Boolean IsBitSet(this Byte b, Int32 offset) {
            // Offset is a bit index from 0 (the lowest bit) to 7; for example 0x10 has bit 4 set.
            return !((b & (1 << offset)) == 0);
        }
        /// <summary>
        /// Evaluate whether bit is set to zero
        /// </summary>
        internal static Boolean IsBitNotSet(this Byte b, Int32 offset) {
            return (b & (1 << offset)) == 0;
        }
    }
}
