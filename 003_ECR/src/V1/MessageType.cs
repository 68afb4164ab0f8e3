/*
 * Message kinds whose values equal the two-digit codes EcrMessage.Parse reads at chars 3 and 4.
 */
namespace ECR.V1
{
	public enum MessageType
	{
		None = 0,
		InitiateTransaction = 10,
		InitiateTransactionResp = 11,
		AuthorizationResult = 12,
		AuthorizationResultResp = 13
	}
}
