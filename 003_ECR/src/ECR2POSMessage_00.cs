/*
 * Builds the request frame that the cash register sends to the payment terminal. isValid checks
 * the required TransParams fields, and create copies them into string fields, turning unset
 * optional ones into empty strings. toCharArray lays the fields out between STX and ETX with FS
 * separators and appends an LRC check character. create copies required fields unchanged, and
 * toCharArray calls ToCharArray on every field, so a null required field throws a
 * NullReferenceException there; EcrConnectorV2 calls isValid first for this reason.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ECR
{
    class ECR2POSMessage_00
    {
        /// <summary>
        /// Two-character message type; create always sets it to "00", as it does sourceId.
        /// </summary>
        public String identifier;
        public String terminalId;
        public String sourceId;
        public String sequentialNumber;
        public String transactionType;
        public String printerFlag;
        public String cashierId;
        public String transactionNumber;
        public String transactionAmount1;
        public String amountExponent;
        public String amountCurrency;
        public String authorizationCode;
        public String inputLabel;
        public String insurancePolicyNumber;
        public String installmentsNumber;

        ///<summary>
        /// Static constructor
        /// Defines message ECR2POSMessage_00
        ///</summary> 
        public static ECR2POSMessage_00 create(TransParams tp)
        {
            ECR2POSMessage_00 m = new ECR2POSMessage_00();
            m.identifier = "00";
            m.terminalId = tp.TerminalId;
            m.sourceId = "00";
            m.sequentialNumber = tp.SeqNumber;
            m.transactionType = tp.TransactionType;
            m.printerFlag = tp.PrinterFlag;
            m.cashierId = tp.CashierId;
            // Null optional fields become empty strings so toCharArray can append them; an empty
            // field still keeps its FS separators, so later field positions do not move.
            m.transactionNumber = tp.TransactionNumber == null ? "" : tp.TransactionNumber;
            // An amount of zero is sent as an empty field rather than "0"; any other value is
            // written in plain decimal, e.g. 10000 becomes "10000", with no padding or decimal
            // point.
            m.transactionAmount1 = tp.TransactionAmount1 == 0 ? "" : tp.TransactionAmount1.ToString();
            // The exponent is always "+0", whatever the currency.
            m.amountExponent = "+0";
            m.amountCurrency = tp.AmountCurrency;
            m.authorizationCode = tp.AuthorizationCode == null ? "" : tp.AuthorizationCode;
            m.inputLabel = tp.InputLabel == null ? "" : tp.InputLabel;
            m.insurancePolicyNumber = tp.InsurancePolicyNumber == null ? "" : tp.InsurancePolicyNumber;
            m.installmentsNumber = tp.InstallmentsNumber == null ? "" : tp.InstallmentsNumber;



            return m;
        }

        ///<summary>
        /// Message in char array format to be send to POS 
        ///</summary>
        public char[] toCharArray()
        {
            List<char> message = new List<char>();
            // STX is added twice; the LRC below starts at index 1, so the first STX is outside the
            // checksum and the second is inside it.
            message.Add(COMChars.STX);
            message.Add(COMChars.STX);
            // The header fields from identifier through transactionNumber are joined with no
            // separators, so their widths come from the caller's values; FS separators start only
            // after them.
            message.AddRange(this.identifier.ToCharArray());
            message.AddRange(this.terminalId.ToCharArray());
            message.AddRange(this.sourceId.ToCharArray());
            message.AddRange(this.sequentialNumber.ToCharArray());
            message.AddRange(this.transactionType.ToCharArray());
            message.AddRange(this.printerFlag.ToCharArray());
            message.AddRange(this.cashierId.ToCharArray());
            message.AddRange(this.transactionNumber.ToCharArray());
            message.Add(COMChars.FS);
            message.AddRange(this.transactionAmount1.ToCharArray());
            // Runs of consecutive FS characters stand for fields this message leaves empty; their
            // count fixes the position of each later field, so adding or removing one shifts every
            // field after it.
            message.Add(COMChars.FS);
            message.Add(COMChars.FS);
            message.AddRange(this.amountExponent.ToCharArray());
            message.Add(COMChars.FS);
            message.AddRange(this.amountCurrency.ToCharArray());
            message.Add(COMChars.FS);
            message.Add(COMChars.FS);
            message.Add(COMChars.FS);
            message.Add(COMChars.FS);
            message.AddRange(this.authorizationCode.ToCharArray());
            message.Add(COMChars.FS);
            message.Add(COMChars.FS);
            message.Add(COMChars.FS);
            message.AddRange(this.inputLabel.ToCharArray());
            message.Add(COMChars.FS);
            message.AddRange(this.insurancePolicyNumber.ToCharArray());
            message.Add(COMChars.FS);
            message.AddRange(this.installmentsNumber.ToCharArray());
            message.Add(COMChars.FS);
            message.Add(COMChars.ETX);

            // The LRC covers every character after the first STX, up to and including ETX, and is
            // appended as the frame's last character.
            char LRCbyte = LRC.calculate(message.GetRange(1, message.Count - 1).ToArray());
            message.Add(LRCbyte);
            return message.ToArray();
        }

        ///<summary>
        /// Validates input data
        ///</summary> 
        public static bool isValid(TransParams tp)
        {
            // Each required field must be non-null and non-empty; the first failure returns false
            // without checking the rest.
            if (tp.TerminalId == null || "".Equals(tp.TerminalId)) return false;
            if (tp.SeqNumber == null || "".Equals(tp.SeqNumber)) return false;
            if (tp.TransactionType == null || "".Equals(tp.TransactionType)) return false;
            if (tp.PrinterFlag == null || "".Equals(tp.PrinterFlag)) return false;
            if (tp.CashierId == null || "".Equals(tp.CashierId)) return false;
            // Only a void transaction requires TransactionNumber; for other types it may be empty
            // and is then sent as an empty field.
            if (TransactionTypes.VOID_TRANSACTION.Equals(tp.TransactionType))
            {
                if (tp.TransactionNumber == null || "".Equals(tp.TransactionNumber)) return false;
            }
            // AmountCurrency is required for every type, while TransactionAmount1 is not checked
            // here, so zero passes and is sent as an empty field.
            if (tp.AmountCurrency == null || "".Equals(tp.AmountCurrency)) return false;

            return true;

        }
    }
}
