/*
 * Three enum values, ACK, NAK and MSG, numbered 0, 1 and 2.
 */
namespace ECR
{
	public enum LogMessageType
	{
		ACK,
		NAK,
		MSG
	}
}
