namespace Albeno.Pos.Devices.ThermalPrinter {
    #region IByteSequences Members

    /// <summary>
    /// Every property returns a new array, so callers may change it freely.
    /// </summary>
    internal class Tm88ByteSequences : IByteSequences {
        public byte[] OpenDrawer {
            get { return new byte[] { 27, 112, 0, 100, 100 }; }
        }

        public byte[] PaperCut {
            get { return new byte[] { 29, 86, 66, 0 }; }
        }

        public byte[] PrintMode {
            get { return new byte[] { 27, 33 }; }
        }
    }

    #endregion
}
