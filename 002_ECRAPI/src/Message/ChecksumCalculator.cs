/*
 * Contract for checksum algorithms: ChecksumSize is the number of bytes that CalculateChecksum
 * produces.
 */
namespace ECR_API.Message
{
    public abstract class ChecksumCalculator
    {
        public abstract uint ChecksumSize { get; }

        public abstract byte[] CalculateChecksum(byte[] bytes);
    }
}
