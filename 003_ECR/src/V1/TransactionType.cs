/*
 * Transaction kinds named after the three-letter prefixes EcrMessage.Parse matches. None is used
 * when no prefix matches.
 */
namespace ECR.V1
{
	public enum TransactionType
	{
		None,
		PUR,
		REF,
		VOD,
		CAS,
		SET,
		INS
	}
}
