/*
 * Single control characters that frame serial messages: STX and ETX delimit a frame, ACK and NAK
 * answer it, FS separates fields.
 */
namespace ECR
{
    public class COMChars
    {
        public static readonly char STX = '\u0002';
        public static readonly char ETX = '\u0003';
        public static readonly char EOT = '\u0004';
        public static readonly char ACK = '\u0006';
        public static readonly char NAK = '\u0015';
        public static readonly char CR = '\r';
        public static readonly char FF = '\u000C';
        public static readonly char FS = '\u001C';
    }
}
