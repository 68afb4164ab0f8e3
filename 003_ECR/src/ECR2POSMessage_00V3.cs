/*
 * Builds the request frame that is sent to the terminal. Callers check the transaction parameters
 * with isValid, then turn them into a message with create. create copies each parameter into a
 * string field and re-encodes the print text as one char per ISO-8859-2 byte. toByteArray then
 * calls toCharArray, which lays the fields out after two STX characters, separated by FS, and
 * closes them with ETX and an LRC character. Finally toByteArray narrows every char to a single
 * byte.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ECR
{
    //SPDH message - FROM E-Commerce TO Posnet
    //STX STX ‘0''0' ‘T''1''R''1''0''0''0''1' ‘0''0' ‘0''0' ‘1''2' ‘0''8''1''2' FS ‘0''0''0''0''0''0''0' FS FS FS +8 +840 FS FS FS FS ‘0''0''0''0' FS FS FS FS ‘0''6''0' FS ‘1''1' FS FS FS ‘V''i''s''a'FS ‘ Y '’(FS)LRC
    //LRC - posle svih obaveznih i opcionih polja https://stackoverflow.com/questions/15124725/c-sharp-concatenate-2-chars
    internal class ECR2POSMessage_00V3
    {
        public string identifier;
        public string terminalId;
        public string sourceId;
        public string sequentialNumber;

        public string transactionType;

        public string printerFlag;

        public string cashierId;
        public string transactionNumber;
        public string transactionAmount1;
        public string amountExponent;
        public string amountCurrency;

        public string authorizationCode;
        public string inputLabel;
        public string insurancePolicyNumber;
        public string installmentsNumber;
        public string languageId;
        public char[] printData;
        public string cashierId2;
        public string cashAmount;
        public string payServices;
        public string tacData;
        public string ipReferenceForRefund;
        public string qrCodeData;
        public string specificProcessingFlag;

        /// <summary>
        /// Copies the parameters field by field. identifier and sourceId are fixed at "00" and
        /// amountExponent at "+0" whatever tp holds. Every other value passes through unchanged,
        /// including nulls, which toCharArray later depends on.
        /// </summary>
        public static ECR2POSMessage_00V3 create(TransParamsV3 tp)
        {
            // Constructing a string from a null char array gives an empty string, so missing print
            // data becomes an empty field rather than an exception.
            string printDataString = new string(tp.PrintData);
            //Each ISO-8859-2 byte becomes one character of the print data
            byte[] isoBytes = Encoding.GetEncoding("ISO-8859-2").GetBytes(printDataString);
            // Each byte is cast straight to a char in the 0–255 range, so Convert.ToByte in
            // toByteArray gets back the exact ISO-8859-2 byte. For example 'A' encodes to 0x41,
            // becomes U+0041 here and is sent as 0x41. Characters that ISO-8859-2 cannot represent
            // were already replaced by '?' through the encoder's default fallback.
            var printDataAscii = String.Empty;
            foreach (byte element in isoBytes)
            {
                printDataAscii += ((char)element).ToString();
            }

            char[] printDataChars = printDataAscii.ToCharArray();

            ECR2POSMessage_00V3 msg = new ECR2POSMessage_00V3();

            msg.identifier = "00";
            msg.terminalId = tp.TerminalId;
            msg.sourceId = "00";
            msg.sequentialNumber = tp.SeqNumber;
            msg.transactionType = tp.TransactionType;
            msg.printerFlag = tp.PrinterFlag;
            msg.cashierId = tp.CashierId;
            msg.transactionNumber = tp.TransactionNumber;
            msg.transactionAmount1 = tp.TransactionAmount1.ToString();
            msg.amountExponent = "+0";
            msg.amountCurrency = tp.AmountCurrency;

            msg.authorizationCode = tp.AuthorizationCode;
            msg.inputLabel = tp.InputLabel;
            msg.insurancePolicyNumber = tp.InsurancePolicyNumber;
            msg.installmentsNumber = tp.InstallmentsNumber;
            msg.languageId = tp.LanguageID;
            msg.printData = printDataChars;
            msg.cashierId2 = tp.CashierId2;
            // A zero cash amount is sent as an empty field, so the frame then holds two adjacent
            // FS characters. A cash amount of 2500 is sent as the digits "2500".
            msg.cashAmount = tp.CashAmount.ToString() == "0" ? "" : tp.CashAmount.ToString();

            msg.payServices = tp.PayServices;
            msg.tacData = tp.TacData;
            msg.ipReferenceForRefund = tp.IPReferenceNumber;
            msg.qrCodeData = tp.qrCodeData;
            msg.specificProcessingFlag = tp.specificProcessingFlag;

            return msg;
        }

        /// <summary>
        /// Lays the fields out in a fixed order. An empty string still gets its trailing FS, so
        /// later fields never shift position. A null string field makes ToCharArray throw
        /// NullReferenceException, except qrCodeData, whose failure is caught below.
        /// </summary>
        public char[] toCharArray()
        {
            List<char> charsToSend = new List<char>();
            charsToSend.Add(COMChars.STX);
            charsToSend.Add(COMChars.STX);
            //1
            charsToSend.AddRange(identifier.ToCharArray());
            charsToSend.AddRange(terminalId.ToCharArray());
            charsToSend.AddRange(sourceId.ToCharArray());
            charsToSend.AddRange(sequentialNumber.ToCharArray());
            charsToSend.AddRange(transactionType.ToCharArray());
            //2
            charsToSend.AddRange(printerFlag.ToCharArray());
            //1
            charsToSend.AddRange(cashierId.ToCharArray());
            //1
            charsToSend.AddRange(transactionNumber.ToCharArray());
            charsToSend.Add(COMChars.FS);
            //3
            charsToSend.AddRange(transactionAmount1.ToCharArray());
            // The second FS closes an empty field between the amount and the exponent.
            charsToSend.Add(COMChars.FS);
            charsToSend.Add(COMChars.FS);
            //3
            charsToSend.AddRange(amountExponent.ToCharArray());
            charsToSend.Add(COMChars.FS);
            //3
            charsToSend.AddRange(amountCurrency.ToCharArray());
            // The first FS closes the currency field and the next three close three empty fields.
            charsToSend.Add(COMChars.FS);
            charsToSend.Add(COMChars.FS);
            charsToSend.Add(COMChars.FS);
            charsToSend.Add(COMChars.FS);

            //4
            charsToSend.AddRange(authorizationCode.ToCharArray());
            // Closes the authorization code and then two empty fields before the input label.
            charsToSend.Add(COMChars.FS);
            charsToSend.Add(COMChars.FS);
            charsToSend.Add(COMChars.FS);
            charsToSend.AddRange(inputLabel.ToCharArray());
            charsToSend.Add(COMChars.FS);
            //6
            charsToSend.AddRange(insurancePolicyNumber.ToCharArray());
            charsToSend.Add(COMChars.FS);
            charsToSend.AddRange(installmentsNumber.ToCharArray());
            charsToSend.Add(COMChars.FS);
            // Leaves one empty field between the installments number and the language id.
            charsToSend.Add(COMChars.FS);
            charsToSend.AddRange(languageId.ToCharArray());
            charsToSend.Add(COMChars.FS);
            // printData is already a char array of ISO-8859-2 byte values built by create, so it
            // is added as is.
            charsToSend.AddRange(printData);
            charsToSend.Add(COMChars.FS);
            // 19
            charsToSend.AddRange(cashierId2.ToCharArray());
            charsToSend.Add(COMChars.FS);
            charsToSend.AddRange(cashAmount.ToCharArray());
            charsToSend.Add(COMChars.FS);
            charsToSend.AddRange(payServices.ToCharArray());
            charsToSend.Add(COMChars.FS);
            charsToSend.AddRange(tacData.ToCharArray());
            charsToSend.Add(COMChars.FS);
            charsToSend.AddRange(ipReferenceForRefund.ToCharArray());
            charsToSend.Add(COMChars.FS);
            // If qrCodeData is null, the exception goes to EcrLog.WriteException instead of
            // aborting the frame, the field stays empty and the FS below is still added. On
            // success, the frame built so far is written to the log.
            try
            {
                charsToSend.AddRange(this.qrCodeData.ToCharArray());
                EcrLog.Write(new String(charsToSend.ToArray()), true, LogMessageType.MSG);
            }
            catch (Exception ex)
            {
                EcrLog.WriteException("Greska", ex);
            }           
            charsToSend.Add(COMChars.FS);
            
            // This field has no such guard, so a null specificProcessingFlag throws here.
            charsToSend.AddRange(specificProcessingFlag.ToCharArray());
            charsToSend.Add(COMChars.FS);            

            charsToSend.Add(COMChars.ETX);
            // The LRC covers everything from the second STX through ETX and skips only the first
            // STX. For a frame STX STX 'A' ETX, its input is STX 'A' ETX.
            var computedLrc = LRC.calculate(charsToSend.GetRange(1, charsToSend.Count - 1).ToArray());
           
            // The LRC character is appended last and is not part of its own input.
            charsToSend.Add(computedLrc);
            return charsToSend.ToArray();
        }

        /// <summary>
        /// The array index is advanced before Convert.ToByte runs. A char above 255 therefore
        /// raises OverflowException, which is swallowed, and that slot keeps zero. The byte array
        /// always has the same length as the char frame.
        /// </summary>
        public byte[] toByteArray()
        {
            char[] arrayOfChars = toCharArray();
            int countOfArray = 0;
            byte[] byteReceived = new byte[arrayOfChars.Length];
            foreach (char charValue in arrayOfChars)
            {
                try
                {
                    byteReceived[countOfArray++] = Convert.ToByte(charValue);
                }
                catch (OverflowException)
                {

                }
            }

            return byteReceived;
        }

        /// <summary>
        /// Terminal id, sequence number, transaction type, printer flag, cashier id and currency
        /// must all be non-null and non-empty. The transaction number is required only when the
        /// type equals TransactionTypes.VOID_TRANSACTION. The first failing check returns false.
        /// </summary>
        public static bool isValid(TransParamsV3 tp)
        {
            if (null == tp.TerminalId || "".Equals(tp.TerminalId))
                return false;
            if (null == tp.SeqNumber || "".Equals(tp.SeqNumber))
                return false;
            if (null == tp.TransactionType || "".Equals(tp.TransactionType))
                return false;
            if (null == tp.PrinterFlag || "".Equals(tp.PrinterFlag))
                return false;
            if (null == tp.CashierId || "".Equals(tp.CashierId))
                return false;

            if (TransactionTypes.VOID_TRANSACTION.Equals(tp.TransactionType))
            {
                if (null == tp.TransactionNumber || "".Equals(tp.TransactionNumber))
                    return false;
            }           

            if (null == tp.AmountCurrency || "".Equals(tp.AmountCurrency))
                return false;

            return true;
        }
    }
}
