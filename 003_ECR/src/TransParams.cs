/*
 * Mutable value type carrying one transaction's parameters. As a struct it is copied on
 * assignment, so POS2ECRMessage_10.updateTransactionParams takes it by ref. Every field except the
 * amount is a string keeping the received text, leading zeros included.
 */
namespace ECR
{
	public struct TransParams
	{
		public string TerminalId;
		public string SeqNumber;    // Sequential number
		public string TransactionType;
		public string PrinterFlag;
		public string CashierId;
		public string TransactionNumber; // Transaction number
		/// <summary>
		/// An int, so it defaults to 0 where the string fields default to null.
		/// </summary>
		public int TransactionAmount1; // Amount
		public string AmountCurrency;
		public string AuthorizationCode;
		public string InputLabel;
		public string InsurancePolicyNumber;
		public string InstallmentsNumber; // Number of installments
		public string TransactionFlag;
		public string BatchNumber;
		public string TransactionDate;
		public string TransactionTime;
		public string CardDataSource;
		public string CardNumber;
		public string TidNumber;
		public string MidNumber;
		public string CompanyName;
		public string EmvData;
		public string SignatureLine;
		public string AcquirerName;
		public string DebitTransactionCount;
		public string DebitTransactionAmount;
		public string RefundTransactionCount;
		public string RefundTransactionAmount;
		public string MoreMessages;
		public string FullResponseCode;
		public string TransactionStatus;
		public string SpdhTerminalTotals;
		public string SpdhHostTotals;
		public string PINBlock;
		public string CardholderName;		
	}
}
