namespace ECR_API.Message
{
    /// <summary>
    /// One-byte longitudinal redundancy check: every byte XOR-ed together.
    /// </summary>
    public class LrcChecksumCalculator : ChecksumCalculator
    {
        public override uint ChecksumSize
        {
            get { return 1; }
        }

        public override byte[] CalculateChecksum(byte[] bytes)
        {
            byte lrc = 0;
            foreach (byte b in bytes)
            {
                lrc ^= b;
            }
            return new[] { lrc };
        }
    }
}
