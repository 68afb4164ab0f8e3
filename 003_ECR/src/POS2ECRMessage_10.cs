/*
 * Turns a POS response frame into named string fields and checks its trailing LRC. create stores
 * the frame and has fill split it on EOT, ETX, STX and FS and slice each piece. It then sets valid
 * by comparing the frame's last char with the recomputed LRC. updateTransactionParams copies the
 * parsed values into the caller's TransParams afterwards. isHold and isError always return false,
 * so only isValid varies.
 */
using System;

namespace ECR
{
	internal class POS2ECRMessage_10 : POS2ECRMessage
	{
		private bool valid = false;

		private char[] receivedChars;

		// Fields
		public string identifier;

		public string terminalId;
		public string sourceId;
		public string sequentialNumber;
		public string transactionType;
		public string transactionFlag;
		public string transactionNumber;
		public string batchNumber;
		public string transactionDate;
		public string transactionTime;
		public string transactionAmount1;
		public string amountExponent;
		public string amountCurrency;
		public string cardDataSource;
		public string cardNumber;
		public string expirationDate;
		public string authorizationCode;
		public string tidNumber;
		public string midNumber;
		public string companyName;
		public string displayMessage;
		public string inputData;
		public string emvData;
		public string signatureLinePrintingFlag;
		public string acquirerName;
		public string debitTransactionCount;
		public string debitTransactionAmount;
		public string refundTransactionCount;
		public string refundTransactionAmount;
		public string moreMessagesFlag;
		public string installmentsNumber;
		public string fullResponseCode;
		public string transactionStatus;
		public string spdhTerminalTotals;
		public string spdhHostTotals;
		public string pinBlock;
		public string cardHolderName;

		// Methods
		public static POS2ECRMessage_10 create(char[] received)
		{
			POS2ECRMessage_10 pos2ECRMessage_ = new POS2ECRMessage_10();
			pos2ECRMessage_.receivedChars = received;
			// fill runs before the LRC check, so a frame too short for fill's fixed indexes throws
			// out of create and never yields an object.
			pos2ECRMessage_.fill(received);

			var lrc = received[received.Length - 1];
			var checkLRC = new char[received.Length - 1];
			// From STX on: LRC.calculate cancels its first char. The port drops ETX, so it is put back.
			Array.Copy(received, 0, checkLRC, 0, received.Length - 1);
			var lrcCalc = LRC.calculate(checkLRC);
			// A mismatch only sets valid to false; the object is returned fully filled either way.
			pos2ECRMessage_.valid = lrc == (lrcCalc ^ COMChars.ETX);
			return pos2ECRMessage_;
		}

		private void fill(char[] received)
		{
			char[] sep = { COMChars.EOT, COMChars.ETX, COMChars.STX, COMChars.FS };
			// Split keeps empty pieces, so adjacent control chars still hold field positions;
			// sFields[1] is the piece after the first separator and carries the fixed-width
			// header.
			var sFields = new string(received).Split(sep);

			// The header widths are 2,2,2,4,2,2,6,4,6,6, so sFields[1] needs 36 chars or Substring
			// throws ArgumentOutOfRangeException.
			identifier = sFields[1].Substring(0, 2);
			terminalId = sFields[1].Substring(2, 2);
			sourceId = sFields[1].Substring(4, 2);
			sequentialNumber = sFields[1].Substring(6, 4);
			transactionType = sFields[1].Substring(10, 2);
			transactionFlag = sFields[1].Substring(12, 2);
			transactionNumber = sFields[1].Substring(14, 6);
			batchNumber = sFields[1].Substring(20, 4);
			transactionDate = sFields[1].Substring(24, 6);
			transactionTime = sFields[1].Substring(30, 6);
			// Index 34 is read last, so the split must yield at least 35 pieces or an
			// IndexOutOfRangeException stops fill.
			transactionAmount1 = sFields[2];
			amountExponent = sFields[4];
			amountCurrency = sFields[5];
			cardDataSource = sFields[6];
			cardNumber = sFields[7];
			expirationDate = sFields[8];
			authorizationCode = sFields[11];
			tidNumber = sFields[12];
			midNumber = sFields[13];
			companyName = sFields[14];
			displayMessage = sFields[21];
			inputData = sFields[14];
			emvData = sFields[24];
			signatureLinePrintingFlag = sFields[25];
			// Only a piece of exactly 42 chars (10+4+12+4+12) is sliced; any other length leaves
			// the five totals fields null.
			if (sFields[26].Length == 42)
			{
				acquirerName = sFields[26].Substring(0, 10);
				debitTransactionCount = sFields[26].Substring(10, 4);
				debitTransactionAmount = sFields[26].Substring(14, 12);
				refundTransactionCount = sFields[26].Substring(26, 4);
				refundTransactionAmount = sFields[26].Substring(30, 12);
			}
			moreMessagesFlag = sFields[27];
			installmentsNumber = sFields[28];
			fullResponseCode = sFields[29];
			transactionStatus = sFields[30];
			spdhTerminalTotals = sFields[31];
			spdhHostTotals = sFields[32];
			pinBlock = sFields[33];
			cardHolderName = sFields[34];
		}

		public override bool isValid()
		{
			return valid;
		}

		public override bool isHold()
		{
			return false;
		}

		public override bool isError()
		{
			return false;
		}

		/// <summary>
		/// ref lets the assignments reach the caller's variable even when TransParams is a value
		/// type.
		/// </summary>
		public void updateTransactionParams(ref TransParams tp)
		{
			tp.TransactionNumber = transactionNumber;
			// A null or empty amount leaves tp.TransactionAmount1 unchanged; non-numeric text
			// makes Int32.Parse throw FormatException.
			if (!String.IsNullOrEmpty(transactionAmount1)) tp.TransactionAmount1 = Int32.Parse(transactionAmount1);
			tp.AuthorizationCode = authorizationCode;
			tp.InstallmentsNumber = installmentsNumber;
			tp.TransactionFlag = transactionFlag;
			tp.BatchNumber = batchNumber;
			tp.TransactionDate = transactionDate;
			tp.TransactionTime = transactionTime;
			tp.CardDataSource = cardDataSource;
			tp.CardNumber = cardNumber;
			tp.TidNumber = tidNumber;
			tp.MidNumber = midNumber;
			tp.CompanyName = companyName;
			tp.EmvData = emvData;
			tp.SignatureLine = signatureLinePrintingFlag;
			// Totals reach tp only when moreMessagesFlag is exactly "0"; otherwise those members
			// keep their old values.
			if ("0".Equals(moreMessagesFlag))
			{
				tp.AcquirerName = acquirerName;
				tp.DebitTransactionCount = debitTransactionCount;
				tp.DebitTransactionAmount = debitTransactionAmount;
				tp.RefundTransactionCount = refundTransactionCount;
				tp.RefundTransactionAmount = refundTransactionAmount;
				tp.SpdhTerminalTotals = spdhTerminalTotals;
				tp.SpdhHostTotals = spdhHostTotals;
			}
			tp.MoreMessages = moreMessagesFlag;
			tp.FullResponseCode = fullResponseCode;
			tp.TransactionStatus = transactionStatus;
			tp.PINBlock = pinBlock;
			tp.CardholderName = cardHolderName;
		}
	} // class
} // rn
