/*
 * Holds one ECR message as typed fields and parses an FS-delimited string into one. Parse reads
 * the transaction type and message type from the first piece. Only for message type "12"
 * (AuthorizationResult) does it fill the amount, response code, card, receipt, totals and
 * installments from fixed positions. Two setters check values against the transaction type and
 * raise the static InvalidInputData event instead of storing a rejected value, so
 * FldTransactionType must be set before them.
 */
namespace ECR.V1
{
	using System;

	internal class EcrMessage
	{
		// Fields
		private TransactionType fldTransactionType = TransactionType.None;

		private MessageType fldMessageType = MessageType.None;

		private string fldRespCode = "";

		private int fldEcrNumber = -1;

		private int fldEcrReceiptNumber = -1;

		/// <summary>
		/// Stays -1 until a positive amount is accepted.
		/// </summary>
		private int fldTransactionAmount1 = -1;

		private int fldTransactionAmount2 = -1;

		private string fldPan = "";

		private string fldExpDate = "";

		private string fldProductCodes = "";

		private string fldInvoiceNumber = "";

		private string fldApprovalCode = "";

		private string fldDate = "";

		private string fldTime = "";

		private string fldIssuerName = "";

		private int fldCashierId = 0;

		private string fldDocumentId = "";

		private string fldInputLabel = "";

		private int fldInstallments = -1;

		private string fldInsurancePolicy = "";

		private string fldTerminalNo = "";

		private string fldBatchNumber = "";

		private string fldTransactionCount = "";

		private string fldTransactionTotal = "";

		private string fldRefundCount = "";

		private string fldRefundTotal = "";

		private string activationCode = "";

		/// <summary>
		/// Static, so one handler serves every instance; it is invoked with no null check, so a
		/// handler must be attached before any rejected value arrives.
		/// </summary>
		internal static event VoidFuncDelegate InvalidInputData;

		// Properties
		internal TransactionType FldTransactionType
		{
			get { return this.fldTransactionType; }
			set { this.fldTransactionType = value; }
		}

		internal MessageType FldMessageType
		{
			get { return this.fldMessageType; }
			set { this.fldMessageType = value; }
		}

		internal string FldRespCode
		{
			get { return this.fldRespCode; }
			set { this.fldRespCode = value; }
		}

		internal int FldEcrNumber
		{
			get { return this.fldEcrNumber; }
			set { this.fldEcrNumber = value; }
		}

		internal int FldEcrReceiptNumber
		{
			get { return this.fldEcrReceiptNumber; }
			set { this.fldEcrReceiptNumber = value; }
		}

		internal int FldTransactionAmount1
		{
			get { return this.fldTransactionAmount1; }
			set
			{
				// Zero and negative amounts are never stored. For PUR they raise InvalidInputData;
				// for other types they are dropped and the old value remains.
				if (value > 0)
				{
					this.fldTransactionAmount1 = value;
				}
				else if (this.FldTransactionType == TransactionType.PUR)
				{
					InvalidInputData();
				}
			}
		}

		internal int FldTransactionAmount2
		{
			get { return this.fldTransactionAmount2; }
			set { this.fldTransactionAmount2 = value; }
		}

		internal string FldPan
		{
			get { return this.fldPan; }
			set { this.fldPan = value; }
		}

		internal string FldExpDate
		{
			get { return this.fldExpDate; }
			set { this.fldExpDate = value; }
		}

		internal string FldProductCodes
		{
			get { return this.fldProductCodes; }
			set { this.fldProductCodes = value; }
		}

		internal string FldInvoiceNumber
		{
			get { return this.fldInvoiceNumber; }
			set { this.fldInvoiceNumber = value; }
		}

		internal string FldApprovalCode
		{
			get { return this.fldApprovalCode; }
			set { this.fldApprovalCode = value; }
		}

		internal string FldDate
		{
			get { return this.fldDate; }
			set { this.fldDate = value; }
		}

		internal string FldTime
		{
			get { return this.fldTime; }
			set { this.fldTime = value; }
		}

		internal string FldIssuerName
		{
			get { return this.fldIssuerName; }
			set { this.fldIssuerName = value; }
		}

		internal int FldCashierId
		{
			get { return this.fldCashierId; }
			set { this.fldCashierId = value; }
		}

		internal string FldDocumentId
		{
			get { return this.fldDocumentId; }
			set { this.fldDocumentId = value; }
		}

		internal string FldInputLabel
		{
			get { return this.fldInputLabel; }
			set { this.fldInputLabel = value; }
		}

		internal int FldInstallments
		{
			get { return this.fldInstallments; }
			set
			{
				// INS needs a positive count, and every other type must use zero or less. For
				// example, setting 3 on a PUR message raises the event and keeps -1.
				if (this.FldTransactionType == TransactionType.INS)
				{
					if (value > 0)
					{
						this.fldInstallments = value;
					}
					else
					{
						InvalidInputData();
					}
				}
				else
				{
					if (value > 0)
					{
						InvalidInputData();
					}
					else
					{
						this.fldInstallments = value;
					}
				}
			}
		}

		internal string FldInsurancePolicy
		{
			get { return this.fldInsurancePolicy; }
			set { this.fldInsurancePolicy = value; }
		}

		internal string FldTerminalNo
		{
			get { return this.fldTerminalNo; }
			set { this.fldTerminalNo = value; }
		}

		internal string FldBatchNumber
		{
			get { return this.fldBatchNumber; }
			set { this.fldBatchNumber = value; }
		}

		internal string FldTransactionCount
		{
			get { return this.fldTransactionCount; }
			set { this.fldTransactionCount = value; }
		}

		internal string FldTransactionTotal
		{
			get { return this.fldTransactionTotal; }
			set { this.fldTransactionTotal = value; }
		}

		internal string FldRefundCount
		{
			get { return this.fldRefundCount; }
			set { this.fldRefundCount = value; }
		}

		internal string FldRefundTotal
		{
			get { return this.fldRefundTotal; }
			set { this.fldRefundTotal = value; }
		}

		internal string FldActivationCode
		{
			get { return this.activationCode; }
			set { this.activationCode = value; }
		}

		// Methods
		internal EcrMessage()
		{
		}

		internal EcrMessage(TransactionType Ttype, MessageType Mtype)
		{
			this.fldTransactionType = Ttype;
			this.fldMessageType = Mtype;
		}

		internal static EcrMessage Parse(string s)
		{
			char[] sep = new char[] { COMChars.FS };
			string[] fields = s.Split(sep);
			// A trailing FS leaves an empty last piece, and only that one is dropped, so
			// "X<FS>a<FS>" gives two pieces.
			if (fields[fields.Length - 1] == "")
			{
				System.Collections.ArrayList FieldList = new System.Collections.ArrayList(fields);
				FieldList.RemoveAt(FieldList.Count - 1);
				fields = (string[])FieldList.ToArray(typeof(string));
			}
			
			var mess = new EcrMessage();
			
			// fields[0] needs at least 5 chars for these two switches; an unknown three-letter
			// code leaves TransactionType.None.
			switch (fields[0].Substring(0, 3))
			{
				case "PUR":
					mess.FldTransactionType = TransactionType.PUR;
					break;
				case "VOD":
					mess.FldTransactionType = TransactionType.VOD;
					break;
				case "SET":
					mess.FldTransactionType = TransactionType.SET;
					break;
				case "REF":
					mess.FldTransactionType = TransactionType.REF;
					break;
				case "CAS":
					mess.FldTransactionType = TransactionType.CAS;
					break;
				case "INS":
					mess.FldTransactionType = TransactionType.INS;
					break;
			}

			switch (fields[0].Substring(3, 2))
			{
				case "10":
					mess.FldMessageType = MessageType.InitiateTransaction;
					break;
				case "11":
					mess.FldMessageType = MessageType.InitiateTransactionResp;
					break;
				case "12":
					mess.FldMessageType = MessageType.AuthorizationResult;
					break;
				case "13":
					mess.FldMessageType = MessageType.AuthorizationResultResp;
					break;
				default:
					mess.FldMessageType = MessageType.None;
					break;
			}

			var amount = 0;
			// The transaction type is already set here, so a missing or non-numeric amount gives
			// 0, which the setter rejects and, for PUR, reports through InvalidInputData.
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				int.TryParse(fields[3], out amount);
				mess.FldTransactionAmount1 = amount;
			}

			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				// The response code is chars 6 and 7 of the first piece; a first piece shorter
				// than 8 chars throws here, unlike the guarded reads below.
				var code = fields[0].Substring(6, 2);
				mess.FldRespCode = code;
			}

			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				// fields[3] and fields[5] are read without guards, so a frame with fewer than six
				// pieces throws IndexOutOfRangeException.
				var pan = fields[5];
				mess.FldPan = pan;
			}

			var expDate = "";
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				try
				{
					// Each slice has its own try, so a short or missing piece leaves only that
					// value as "" while the others keep their text.
					expDate = fields[6].Substring(0, 4);
				}
				catch
				{
				}

				mess.FldExpDate = expDate;
			}

			var invoice = "";
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
                try
				{
					// fields[8] is packed at fixed widths: invoice 0-5, approval code 6-11, date
					// 12-15, time 16-19, issuer 20-29. A 16-char piece fills invoice, approval
					// code and date, but time and issuer stay "".
					invoice = fields[8].Substring(0, 6);
				}
				catch
				{
				}

                mess.FldInvoiceNumber = invoice;
			}

			var appcode = "";
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				try
				{
					appcode = fields[8].Substring(6, 6);
				}
				catch
				{
				}

				mess.FldApprovalCode = appcode;
			}

			var TransactionDate = "";
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				try
				{
					TransactionDate = fields[8].Substring(12, 4);
				}
				catch
				{
				}

				// Writing the backing field has the same effect as the setter, which does no
				// checks.
				mess.fldDate = TransactionDate;
			}

			var TransactionTime = "";
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				try
				{
					TransactionTime = fields[8].Substring(16, 4);
				}
				catch
				{
				}

				mess.fldTime = TransactionTime;
			}

			var IssuerName = "";
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				try
				{
					IssuerName = fields[8].Substring(20, 10);
				}
				catch
				{
				}

				mess.FldIssuerName = IssuerName;
			}

			var TerminalNo = "";
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				try
				{
					// The catch also covers a missing index, giving "" when the frame has fewer
					// than 11 pieces.
					TerminalNo = fields[10];
				}
				catch
				{
				}

				mess.FldTerminalNo = TerminalNo;
			}

			var BatchNumber = "";
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				try
				{
					// fields[12] packs batch (6), transaction count (3) and total (12), 21 chars
					// in all.
					BatchNumber = fields[12].Substring(0, 6);
				}
				catch
				{
				}

				mess.FldBatchNumber = BatchNumber;
			}

			var TransactionCount = "";
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				try
				{
					TransactionCount = fields[12].Substring(6, 3);
				}
				catch
				{
				}

				mess.FldTransactionCount = TransactionCount;
			}

			var TransactionTotal = "";
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				try
				{
					TransactionTotal = fields[12].Substring(9, 12);
				}
				catch
				{
				}

				mess.FldTransactionTotal = TransactionTotal;
			}

			var RefundCount = "";
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				try
				{
					// fields[13] packs refund count (3) and refund total (12).
					RefundCount = fields[13].Substring(0, 3);
				}
				catch
				{
				}

				mess.FldRefundCount = RefundCount;
			}

			var RefundTotal = "";
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				try
				{
					RefundTotal = fields[13].Substring(3, 12);
				}
				catch
				{
				}

				mess.FldRefundTotal = RefundTotal;
			}

			var installmentCount = 0;
			if (mess.FldMessageType == MessageType.AuthorizationResult)
			{
				// With 14 or fewer pieces the setter is never called and installments stay -1. A
				// non-numeric value becomes 0, which INS rejects and other types store.
				if (fields.Length > 14)
				{
					var Installments = fields[14];
					int.TryParse(Installments, out installmentCount);
					mess.FldInstallments = installmentCount;
				}
			}

			return mess;
		}
	} // class
} // rn
