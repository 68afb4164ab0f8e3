namespace Albeno.Pos.Devices
{
    /// <summary>
    /// Module size of a QR code (model 2, error correction M, as QrCodeCommandNcr sends it) chosen
    /// by the length of its text: the longer the text, the more modules the symbol has and the
    /// smaller each is printed, so the symbol keeps about the same width on paper.
    /// </summary>
    internal class QrCodeSizeModelLen : IQrCodeSizeByte
    {
        /// <summary>
        /// Bytes a model 2 symbol holds at level M, by version (1 to 40).
        /// </summary>
        private static readonly int[] capacity = new int[]
        {
            14, 26, 42, 62, 84, 106, 122, 152, 180, 213,
            251, 287, 331, 362, 412, 450, 504, 560, 624, 666,
            711, 779, 857, 911, 997, 1059, 1125, 1190, 1264, 1370,
            1452, 1538, 1628, 1722, 1809, 1911, 1989, 2099, 2213, 2331
        };

        /// <summary>
        /// Width of the symbol in printer dots (about 25 mm at 203 dpi).
        /// </summary>
        private const int symbolDots = 200;
        private const int minimalSize = 1;
        private const int maximalSize = 8;

        public byte SetSize(string buffer)
        {
            int length = buffer == null ? 0 : buffer.Length;

            int version = capacity.Length;
            for (int i = 0; i < capacity.Length; i++)
            {
                if (length <= capacity[i])
                {
                    version = i + 1;
                    break;
                }
            }

            // A version v symbol is 17 + 4v modules wide.
            int size = symbolDots / (17 + 4 * version);
            if (size < minimalSize)
                size = minimalSize;
            if (size > maximalSize)
                size = maximalSize;

            return (byte)size;
        }
    }
}
