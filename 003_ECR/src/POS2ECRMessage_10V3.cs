/*
 * Parses a transaction response frame from the terminal into public string fields, then copies
 * them into the caller's transaction parameters, totals, transaction detail and DCC records.
 * create keeps the raw chars, runs fill, and then sets the valid flag by comparing the frame's
 * last char with an LRC computed over the rest. Parsing runs before that check and does not depend
 * on it. fill splits the frame on EOT, ETX, STX and FS and reads each field by its position in the
 * split, with a fixed-width header and a fixed-width totals field. The update and add methods only
 * read the parsed fields, so create must run first.
 */
using System;

namespace ECR
{
    //SPDH message Response from Terminal

    //Description: 
    //1. Sve vrednosti koje počinju sa 'FS' nisu za spremanje i koriste se samo za razdvajanje polja
    //3. BRT - Batch record id, ZIRO - Pomoćni broj pretrage, DC - Broj debit transakcija, DEBBRT - Iznos debit transakcija, DEBIRO- Iznos debit transakcija koji su transferovani na drugi batch (nije potrebno sabiratii uz debit transakcije); RC - Broj refund transakcija,
    //REFBRT - Iznos refund transakcija, REFIRO - Iznos refund transakcija koji su transferovani na drugi batch (nije potrebno oduzimati od refund transakcija)

    //Field 26:
    //ACQUIRER NAME - 10
    //DC1, DC2, DC3, DC4 - 4 podatka
    //DEBBRT - 12 podataka
    //RC1, RC2, RC3, RC4 - 4 podatka
    //REFBRT - 12 podataka
    internal class POS2ECRMessage_10V3 : POS2ECRMessageV3
    {
        /// <summary>
        /// Raw frame as passed to create, kept for toByteArray.
        /// </summary>
        private char[] receivedChars;

        /// <summary>
        /// Set once in create from the LRC comparison; isValid returns it as is.
        /// </summary>
        private bool valid = false;

        /// <summary>
        /// Number of pieces the split in fill produced. ReturnFieldValue uses it as the bound for
        /// optional trailing fields, so fill must set it before the first ReturnFieldValue call.
        /// </summary>
        private int SizeOfIncomingMessage = 0;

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
        public string retrievalReferenceNumber;
        public string trans_CashAmount;
        public string PinFlag;
        public string transactionAmount2;
        public string payServices;
        public string balanceInquiry;
        public string offlineCryptogram;
        public string loyaltyData;
        public string formattedTextToPrint;
        public string dccNumber;
        public string dccProvider;
        public string transactionOriginalAmount;
        public string dccExchangeRate;
        public string dccExchangeRateDate;
        public string dccMarkUpPercent;
        public string dccAmount;
        public string dccDisclaimer;
        public string dccStatus;
        public string dccCurrency;
        public string ipReferenceNumber;
        public string PersonalVehicleCardData;

        /// <summary>
        /// Parsing runs before the checksum test, so a frame with a bad LRC still fills every
        /// field, and only isValid tells it apart. A frame too short for the fixed positions throws
        /// out of fill instead of returning an invalid message.
        /// </summary>
        public static POS2ECRMessage_10V3 create(char[] received)
        {
            POS2ECRMessage_10V3 pos2Message = new POS2ECRMessage_10V3();
            pos2Message.receivedChars = received;
            pos2Message.fill(received);
            // The final char is the transmitted LRC and is left out of the checksum input.
            char lrc = received[received.Length - 1];
            char[] lrcInput = new char[received.Length - 1];
            // From STX on: LRC.calculate cancels its first char, so the LRC covers the bytes after STX
            // through ETX.
            Array.Copy(received, 0, lrcInput, 0, received.Length - 1);

            char computedLrc = LRC.calculate(lrcInput);
            pos2Message.valid = (lrc == computedLrc);

            return pos2Message;
        }

        private void fill(char[] received)
        {
            // Any control char in this set ends a field. Piece 0 holds whatever precedes the first
            // separator (empty when the frame opens with one), so the header lands in piece 1.
            char[] separators = { COMChars.EOT, COMChars.ETX, COMChars.STX, COMChars.FS };
            string receivedString = new String(received);
            string[] splitedMessage = receivedString.Split(separators);
            SizeOfIncomingMessage = splitedMessage.Length;
            // Piece 1 is read by fixed offsets over 2+2+2+4+2+2+6+4+6+6 = 36 chars; a shorter
            // piece makes Substring throw ArgumentOutOfRangeException.
            identifier = splitedMessage[1].Substring(0, 2);
            terminalId = splitedMessage[1].Substring(2, 2);
            sourceId = splitedMessage[1].Substring(4, 2);
            sequentialNumber = splitedMessage[1].Substring(6, 4);
            transactionType = splitedMessage[1].Substring(10, 2);
            transactionFlag = splitedMessage[1].Substring(12, 2);
            transactionNumber = splitedMessage[1].Substring(14, 6);
            batchNumber = splitedMessage[1].Substring(20, 4);
            transactionDate = splitedMessage[1].Substring(24, 6);
            transactionTime = splitedMessage[1].Substring(30, 6);
            // Pieces 2 through 26 are indexed directly with no bound check, so a frame with fewer
            // than 27 pieces throws IndexOutOfRangeException. Indexes 3, 9, 10, 15 to 20, 22 and
            // 23 are not read.
            transactionAmount1 = splitedMessage[2];

            amountExponent = splitedMessage[4];

            amountCurrency = splitedMessage[5];

            cardDataSource = splitedMessage[6];
            cardNumber = splitedMessage[7];
            expirationDate = splitedMessage[8];
            authorizationCode = splitedMessage[11];
            tidNumber = splitedMessage[12];
            midNumber = splitedMessage[13];
            companyName = splitedMessage[14];
            displayMessage = splitedMessage[21];
            inputData = splitedMessage[14];

            emvData = splitedMessage[24];
            signatureLinePrintingFlag = splitedMessage[25];

            // Field 26 is decoded by its length. At 42 chars it carries a 10-char acquirer name,
            // then debit count 4, debit amount 12, refund count 4 and refund amount 12
            // (10+4+12+4+12 = 42), at offsets 0, 10, 14, 26 and 30.
            if (splitedMessage[26].Length == 42)
            {
                acquirerName = splitedMessage[26].Substring(0, 10);
                debitTransactionCount = splitedMessage[26].Substring(10, 4);
                debitTransactionAmount = splitedMessage[26].Substring(14, 12);
                refundTransactionCount = splitedMessage[26].Substring(26, 4);
                refundTransactionAmount = splitedMessage[26].Substring(30, 12);

            }

            // At 32 chars there is no name, so the four totals sit at offsets 0, 4, 16 and 20
            // (4+12+4+12 = 32), and the acquirer name comes from piece 14. Any other length leaves
            // all five fields null.
            if (splitedMessage[26].Length == 32)
            {
                acquirerName = splitedMessage[14];
                debitTransactionCount = splitedMessage[26].Substring(0, 4);
                debitTransactionAmount = splitedMessage[26].Substring(4, 12);
                refundTransactionCount = splitedMessage[26].Substring(16, 4);
                refundTransactionAmount = splitedMessage[26].Substring(20, 12);
            }

            // From here on fields are optional: for an index past the second-to-last piece,
            // ReturnFieldValue gives an empty string instead of throwing.
            moreMessagesFlag = ReturnFieldValue(27, splitedMessage);

            installmentsNumber = ReturnFieldValue(28, splitedMessage);

            fullResponseCode = ReturnFieldValue(29, splitedMessage);

            transactionStatus = ReturnFieldValue(30, splitedMessage);
            spdhTerminalTotals = ReturnFieldValue(31, splitedMessage);
            spdhHostTotals = ReturnFieldValue(32, splitedMessage);
            pinBlock = ReturnFieldValue(33, splitedMessage);
            cardHolderName = ReturnFieldValue(34, splitedMessage);
            retrievalReferenceNumber = ReturnFieldValue(35, splitedMessage);
            PinFlag = ReturnFieldValue(36, splitedMessage);
            transactionAmount2 = ReturnFieldValue(37, splitedMessage);
            payServices = ReturnFieldValue(38, splitedMessage);
            balanceInquiry = ReturnFieldValue(39, splitedMessage);
            offlineCryptogram = ReturnFieldValue(40, splitedMessage);
            loyaltyData = ReturnFieldValue(41, splitedMessage);
            formattedTextToPrint = ReturnFieldValue(42, splitedMessage);
            dccNumber = ReturnFieldValue(43, splitedMessage);
            dccProvider = ReturnFieldValue(44, splitedMessage);
            dccExchangeRate = ReturnFieldValue(45, splitedMessage);
            dccExchangeRateDate = ReturnFieldValue(46, splitedMessage);
            dccMarkUpPercent = ReturnFieldValue(47, splitedMessage);
            dccAmount = ReturnFieldValue(48, splitedMessage);
            dccDisclaimer = ReturnFieldValue(49, splitedMessage);
            dccStatus = ReturnFieldValue(50, splitedMessage);
            dccCurrency = ReturnFieldValue(51, splitedMessage);
            ipReferenceNumber = ReturnFieldValue(52, splitedMessage);
            PersonalVehicleCardData = ReturnFieldValue(53, splitedMessage);
        }

        /// <summary>
        /// Reads only indexes up to SizeOfIncomingMessage - 2, so the last piece, the text after
        /// the final separator, is never returned as a field. With 30 pieces, index 28 is read and
        /// 29 and up return empty. Negative indexes are not guarded.
        /// </summary>
        public string ReturnFieldValue(int valueIndex, string[] arrayOfStrings)
        {
            if (valueIndex > SizeOfIncomingMessage - 2)
            {
                return string.Empty;
            }

            return arrayOfStrings[valueIndex];
        }

        public override bool isValid()
        {
            return valid;
        }

        /// <summary>
        /// This frame type never reports hold or error, whatever its response code fields contain.
        /// </summary>
        public override bool isHold()
        {
            return false;
        }

        public override bool isError()
        {
            return false;
        }

        /// <summary>
        /// Copies the parsed fields onto the caller's parameters. Each call also passes a fresh
        /// DCCData to tp.AddDccData through addDccData, so two calls hand over two records.
        /// </summary>
        public void updateTransactionParams(ref TransParamsV3 tp)
        {
            tp.TransactionNumber = transactionNumber;

            // A null or empty amount leaves tp.TransactionAmount1 unchanged. Other text must be
            // digits within long range or long.Parse throws; for example "000000012500" gives
            // 12500.
            if (!string.IsNullOrEmpty(transactionAmount1))
                tp.TransactionAmount1 = long.Parse(transactionAmount1);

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
            tp.displayMessage = displayMessage;
            tp.EmvData = emvData;
            tp.SignatureLine = signatureLinePrintingFlag;

            tp.FullResponseCode = fullResponseCode;
            tp.TransactionStatus = transactionStatus;
            tp.PINBlock = pinBlock;
            tp.CardholderName = cardHolderName;
            tp.retrievalReferenceNumber = retrievalReferenceNumber;
            tp.PinFlag = PinFlag;

            // The cash amount is parsed as int, so text above int.MaxValue throws
            // OverflowException even though the main amount uses long. Empty text leaves
            // CashAmount unchanged.
            if (!string.IsNullOrEmpty(transactionAmount2))
                tp.CashAmount = int.Parse(transactionAmount2);

            tp.PayServices = payServices;
            tp.BalanceInquiry = balanceInquiry;
            tp.offlineCryptogram = offlineCryptogram;
            tp.LoyaltyData = loyaltyData;
            tp.FormattedTextToPrint = formattedTextToPrint;
            // dccStatus goes on tp directly and is not part of the DCCData record that addDccData
            // builds.
            tp.dccStatus = dccStatus;
            addDccData(ref tp);
            tp.IPReferenceNumber = ipReferenceNumber;
            tp.PersonalVehicleCardData = PersonalVehicleCardData;
        }

        /// <summary>
        /// Builds one totals record per call and hands it to tp.addTotalItem. The four count and
        /// amount fields stay null when field 26 was neither 42 nor 32 chars.
        /// </summary>
        public void addTotal(ref TransParamsV3 tp)
        {
            TotalV3 total = new TotalV3();
            total.AcquirerName = acquirerName;
            total.DebitTransactionCount = debitTransactionCount;
            total.DebitTransactionAmount = debitTransactionAmount;
            total.RefundTransactionCount = refundTransactionCount;
            total.RefundTransactionAmount = refundTransactionAmount;
            total.SpdhTerminalTotals = spdhTerminalTotals;
            total.SpdhHostTotals = spdhHostTotals;
            total.MoreMessages = moreMessagesFlag;
            tp.addTotalItem(total);
        }

        /// <summary>
        /// Same record as addTotal plus BatchNumber, returned to the caller instead of handed to
        /// tp.
        /// </summary>
        public TotalV3 getCurrentTotal()
        {
            TotalV3 total = new TotalV3();
            total.AcquirerName = acquirerName;
            total.DebitTransactionCount = debitTransactionCount;
            total.DebitTransactionAmount = debitTransactionAmount;
            total.RefundTransactionCount = refundTransactionCount;
            total.RefundTransactionAmount = refundTransactionAmount;
            total.BatchNumber = batchNumber;
            total.SpdhTerminalTotals = spdhTerminalTotals;
            total.SpdhHostTotals = spdhHostTotals;
            total.MoreMessages = moreMessagesFlag;
            return total;
        }

        /// <summary>
        /// DateTime is the plain concatenation of the 6-char header date and 6-char time, 12 chars
        /// in all. The record goes to tp.addTransItem.
        /// </summary>
        public void addTransDet(ref TransParamsV3 tp)
        {
            TransDetV3 detail = new TransDetV3();
            detail.InvoiceNumber = transactionNumber;
            detail.DateTime = transactionDate + transactionTime;
            detail.TransactionName = transactionType;
            detail.Pan = cardNumber;
            detail.CardName = companyName;
            detail.ResponseCode = fullResponseCode;
            detail.ApprovalCode = authorizationCode;
            detail.TransactionAmount = transactionAmount1;
            detail.CashAmount = transactionAmount2;
            detail.AmountCurrency = amountCurrency;
            detail.InstallmentsNumber = installmentsNumber;
            detail.CardDataSource = cardDataSource;
            detail.EMVData = emvData;
            detail.SignatureLine = signatureLinePrintingFlag;
            detail.RRN = retrievalReferenceNumber;
            detail.PinFlag = PinFlag;
            tp.addTransItem(detail);
        }

        /// <summary>
        /// Same fields as addTransDet, returned instead of handed to tp.
        /// </summary>
        public TransDetV3 getCurrentTrans()
        {
            TransDetV3 detail = new TransDetV3();
            detail.InvoiceNumber = transactionNumber;
            detail.DateTime = transactionDate + transactionTime;
            detail.TransactionName = transactionType;
            detail.Pan = cardNumber;
            detail.CardName = companyName;
            detail.ResponseCode = fullResponseCode;
            detail.ApprovalCode = authorizationCode;
            detail.TransactionAmount = transactionAmount1;
            detail.CashAmount = transactionAmount2;
            detail.AmountCurrency = amountCurrency;
            detail.InstallmentsNumber = installmentsNumber;
            detail.CardDataSource = cardDataSource;
            detail.EMVData = emvData;
            detail.SignatureLine = signatureLinePrintingFlag;
            detail.RRN = retrievalReferenceNumber;
            detail.PinFlag = PinFlag;
            return detail;
        }

        /// <summary>
        /// Builds a new DCCData from the parsed DCC fields on each call; updateTransactionParams
        /// calls it as well.
        /// </summary>
        public void addDccData(ref TransParamsV3 tp)
        {
            DCCData total = new DCCData();
            total.dccNumber = dccNumber;
            total.dccProvider = dccProvider;
            total.dccCurrency = dccCurrency;
            total.dccExchangeRate = dccExchangeRate;
            total.dccExchangeRateDate = dccExchangeRateDate;
            total.dccMarkUpPercent = dccMarkUpPercent;
            total.dccAmount = dccAmount;
            total.dccDisclaimer = dccDisclaimer;
            tp.AddDccData(total);
        }

        /// <summary>
        /// Rebuilds one byte per raw char. For a char above 255, countOfArray++ has already
        /// advanced when Convert.ToByte throws OverflowException, so that slot stays 0 and later
        /// bytes keep their positions.
        /// </summary>
        public byte[] toByteArray()
        {
            int countOfArray = 0;
            byte[] byteReceived = new byte[receivedChars.Length];
            foreach (char charValue in receivedChars)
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
    }
}
