using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;

namespace ECR
{
    /// <summary>
    /// Class includes all communication methods 
    /// </summary>
    public class EcrPort
    {
        /// <summary>
        /// The settings fields are read from Configuration once, when the type is initialised.
        /// After that, the property setters update both these fields and Configuration.
        /// </summary>
        private static string m_DLLVersion = "2.19";
        private static string m_ProtocolVersion = "2.45";
        private static bool m_enableRealtimeRawdataDebug = false;
        private static string m_posMessageEncoding = Configuration.posMessageEncoding;
        private static int m_functionTimeout = Configuration.functionTimeout;
        private static int m_waitForAckTimeout = Configuration.waitForAckTimeout;
        private static string m_configIpAddress = Configuration.ipaddress;
        /// <summary>
        /// This is set and cleared by the V3 and TCP entry points only, with no locking, so it
        /// reports activity and does not stop two calls from overlapping.
        /// </summary>
        private static bool m_isBussy = false;

        public enum DataDirection
        {
            ECR2POS,
            POS2ECR
        }
        /// <summary>
        /// Delegate of methods that will be used as return message handlers
        /// </summary>
        /// <param name="messageIdentifier"> Instance number of a message ("001" for the first one and so on) from POS to ECR</param>
        /// <param name="message">Content of the message send by POS</param>
        public delegate void EcrMessageHandler(string messageIdentifier, string message);

        /// <summary>
        /// Delegate of methods that will be used as return message handlers
        /// </summary>
        /// <param name="messageIdentifier">Instance number of a message ("001" for the first one and so on) from POS to ECR</param>
        /// <param name="code">26 when the message is type 1024</param>
        /// <param name="message">Content of the message send by POS</param>
        public delegate void EcrExtendedMessageHandler(string messageIdentifier, string code, string message);

        public delegate void EcrAs24MessageHandler(string messageIdentifier, string track2data, string message, string bfoc);

        /// <summary>
        /// Delegate of methods that will be used as return message handlers
        /// </summary>
        /// <param name="messageIdentifier"> Instance number of a message ("001" for the first one and so on) from POS to ECR</param>
        /// <param name="code"> The POS message type (25 when the message is type 9)</param>
        /// <param name="message">Content of the message send by POS</param>
        public delegate void EcrFunctionMessageHandler(string messageIdentifier, string code, string message);

        /// <summary>
        /// Delegate of methods that will be used as rawdata handlers
        /// </summary>
        public delegate void RawdataHandler(DataDirection direction, byte[] rawdata);

        /// <summary>
        /// Event type for pushing function messages
        /// </summary>
        public static event EcrMessageHandler EcrMessageReceived;
        /// <summary>
        /// Event type for pushing extended function messages
        /// </summary>
        public static event EcrExtendedMessageHandler EcrExtendedMessageReceived;
        /// <summary>
        /// Event type for pushing as24 messages
        /// </summary>
        public static event EcrAs24MessageHandler EcrAs24MessageReceived;
        /// <summary>
        /// Event type for pushing function messages
        /// </summary>
        public static event EcrFunctionMessageHandler EcrFunctionMessageReceived;
        /// <summary>
        /// Event type for pushing rawdata messages
        /// </summary>
        public static event RawdataHandler RawdataEvent;

        /// <summary>
        /// These forwarders are subscribed to each connector's events and re-raise them on the
        /// public static events. When nobody has subscribed to a public event, the message is
        /// dropped.
        /// </summary>
        private static void EcrConnectorMessageReceived(string messageIdentifier, string message)
        {
            if (EcrMessageReceived != null)
            {
                EcrMessageReceived(messageIdentifier, message);
            }
        }

        private static void EcrConnectorExtendedMessageReceived(string messageIdentifier, string code, string message)
        {
            if (EcrExtendedMessageReceived != null)
            {
                EcrExtendedMessageReceived(messageIdentifier, code, message);
            }
        }

        private static void EcrConnectorAs24MessageReceived(string messageIdentifier, string track2data, string message, string bfoc)
        {
            if (EcrAs24MessageReceived != null)
            {
                EcrAs24MessageReceived(messageIdentifier, track2data, message, bfoc);
            }
        }

        private static void EcrConnectorFunctionMessageReceived(string messageIdentifier, string code, string message)
        {
            if (EcrFunctionMessageReceived != null)
            {
                EcrFunctionMessageReceived(messageIdentifier, code, message);
            }
        }

        private static void EcrConnectorRawdataEvent(DataDirection direction, byte[] rawdata)
        {
            if (RawdataEvent != null)
            {
                RawdataEvent(direction, rawdata);
            }
        }

        /// <summary>
		/// Returns a list with the names of all serial ports available on this machine
		/// </summary>
        /// <returns>List of serial ports</returns>
        public static string[] getAvailableSerialPortsForThisComputer()
        {
            return SerialPort.GetPortNames();
        }

        /// <summary>
        /// Function for cancel the transaction: sets the cancel flag to 1, or to 0 when the held message code is "54"
        /// </summary>
        public static void CancelTransaction()
        {
            // While the held message code is "54", a cancel request leaves the flag at 0 instead
            // of setting it to 1.
            if (EcrConnectorV3.HoldMessageCode == "54")
            {
                EcrConnectorV3.CancelTransactionFlag = 0;
            }
            else
            {
                EcrConnectorV3.CancelTransactionFlag = 1;
            }
        }

        /// <summary>
        /// Do transaction function for start the communication between ECR Software and POS.
        /// It use port settings from Config.ini file, which is located in program folder
        /// This method is to deprecated.
        /// </summary>
        /// <param name="transactionType">Transaction type. Check protocol document for more</param>
        /// <param name="transactionAmount">Amount to transaction</param>
        /// <param name="installments">Payment by installments. Value 1 represent single payment and value 0 represents that there is no informations about it</param>
        /// <param name="respCode">Response code of transaction</param>
        /// <param name="pan">PAN of card</param>
        /// <param name="invoiceNumber">Invoice number File</param>
        /// <param name="approvalCode">Authorization code to transaction</param>
        /// <param name="date">Date of the transaction</param>
        /// <param name="time">Date of the transaction</param>
        /// <param name="issuerName">Issuer's name </param>
        /// <param name="terminalNo">Terminal's number</param>
        /// <param name="batchNumber">Batch number of the transaction</param>
        /// <param name="transactionCount">Number of transactions</param>
        /// <param name="transactionTotal">Grand total of the amount of transaction</param>
        /// <param name="refundCount">Number of Refunds</param>
        /// <param name="refundTotal">Grand total of the amount of refunds</param>
        /// <param name="activationCode">POS activation Code</param>
        /// <returns>Function returns a code describing result of the transaction: 0 (Approved) Or 7 (Declined) or 9 (Error).</returns>
        public static int DoTransaction(ref string transactionType, ref int transactionAmount, ref int installments, ref string respCode, ref string pan, ref string invoiceNumber, ref string approvalCode, ref string date, ref string time, ref string issuerName, ref string terminalNo, ref string batchNumber, ref string transactionCount, ref string transactionTotal, ref string refundCount, ref string refundTotal, ref string activationCode)
        {
            // Any exception from the V1 path is reported as 7, the same code as a decline, so
            // callers cannot tell a failure from a declined transaction by the return value.
            try
            {
                return EcrPortV1.DoTransaction(ref transactionType, ref transactionAmount, ref installments, ref respCode, ref pan, ref invoiceNumber, ref approvalCode, ref date, ref time, ref issuerName, ref terminalNo, ref batchNumber, ref transactionCount, ref transactionTotal, ref refundCount, ref refundTotal, ref activationCode);
            }
            catch (Exception)
            {
                return 7;
            }
        }

        /// <summary>
		/// Do transaction function for start the communication between ECR Software and POS.
        /// Uses the default serial port settings if the override is not provided
        /// To be deleted.
		/// </summary>
        /// <param name="tp">
        /// Struct of transaction parameters:
        /// tp.TransactionType = Code indicating type of the sale transaction;
        /// tp.TransactionAmount1 = Main amount of the sale transaction;
        /// tp.InstallmentsNumber = If equals "01" this bit indicate the sale with installments;
        /// tp.ResponseCode = Two-character response code indicating approve or decline the transaction (returned as output parameter);
        /// tp.CardNumber = Card number with any keypad type data filling and 8 or 11 digit bank code (returned as output parameter);
        /// tp.TransactionNumber = Transaction number by field POS/Card/Terminal (returned as output parameter);
        /// tp.TransactionDate = Date of the transaction (returned as output parameter);
        /// tp.TransactionTime = Time of the transaction (returned as output parameter);
        /// tp.AcquirerName = Name of the acquirer (returned as output parameter);
        /// tp.TidNumber = Terminal number (returned as output parameter);
        /// tp.BatchNumber = Number of batch (returned as output parameter);
        /// tp.DebitTransactionCount = Number of transactions in batch (returned as output parameter);
        /// tp.DebitTransactionAmount = Grand total of the amount of transaction in batch (returned as output parameter);
        /// tp.RefundTransactionCount = Number of refunds in batch (returned as output parameter);
        /// tp.RefundTransactionAmount = Grand total of the amount of refunds in batch (returned as output parameter);
        /// tp.SpdhHostTotal = host total line;
        /// tp.SpdhTerminalTotal = terminal total line;
        /// tp.SpdhHostTotal = host total line;
        /// tp.SpdhTerminalTotal = terminal total line.
        /// </param>
        /// <returns>Function returns a code describing result of the transaction: 0 (Approved) Or 7 (Declined) or 9 (Error).</returns>
        public static int DoTransactionV2(ref TransParams tp)
        {
            try
            {
                // A new connector is created for each call, and the handler is attached before
                // DoTransaction so that messages sent during the transaction reach
                // EcrMessageReceived.
                EcrConnectorV2 ecrConn = new EcrConnectorV2();
                ecrConn.EcrConnectorMessageReceived += new EcrConnectorV2.EcrConnectorMessageHandler(EcrConnectorMessageReceived);
                return ecrConn.DoTransaction(ref tp);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 7;
            }
        }

        /// <summary>
        /// Same as DoTransactionV2(ref tp), but uses the given serial port name and baud rate.
        /// </summary>
        public static int DoTransactionV2(ref TransParams tp, string portName, int baudRate)
        {
            try
            {
                EcrConnectorV2 ecrConn = new EcrConnectorV2();
                ecrConn.EcrConnectorMessageReceived += new EcrConnectorV2.EcrConnectorMessageHandler(EcrConnectorMessageReceived);
                return ecrConn.DoTransaction(ref tp, portName, baudRate);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 7;
            }
        }

        /// <summary>
        /// Same as DoTransactionV2(ref tp), but with full serial framing: data bits, parity and
        /// stop bits.
        /// </summary>
        public static int DoTransactionV2(ref TransParams tp, string portName, int baudRate, int dataBits, Parity parity, StopBits stopBits)
        {
            try
            {
                EcrConnectorV2 ecrConn = new EcrConnectorV2();
                ecrConn.EcrConnectorMessageReceived += new EcrConnectorV2.EcrConnectorMessageHandler(EcrConnectorMessageReceived);
                return ecrConn.DoTransaction(ref tp, portName, baudRate, dataBits, parity, stopBits);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 7;
            }
        }

        /// <summary>
		/// Do transaction function for start the communication between ECR Software and POS.
        /// Uses the default serial port settings if the override is not provided
        /// To be deleted.
		/// </summary>
        /// <param name="TerminalId">Terinal's ID</param>
        /// <param name="SeqNumber">Unique refference number</param>
        /// <param name="TransactionType">Code indicating type of the sale transaction.</param> 
        /// <param name="PrinterFlag">Code indicating type of printing.</param> 
        /// <param name="CashierId">An operator unique number.</param>
        /// <param name="TransactionNumber">Transaction Number by field POS/Card/Terminal (returned as output parameter)</param>
        /// <param name="TransactionAmount1">Main amount of the sale transaction.</param>
        /// <param name="AmountCurrency">Currency code as defined by ISO 4217.</param>
        /// <param name="AuthorizationCode">Authorization code (Used only for offline transactions)</param>
        /// <param name="InputLabel">Input Label Information (Not used)</param>
        /// <param name="InsurancePolicyNumber">Insurance Policy Number</param> 
        /// <param name="InstallmentsNumber"> If equals "01" this bit indicate the sale with installments.</param> 
        /// <param name="TransactionFlag">Transaction Flag (Not used)</param>
        /// <param name="BatchNumber">Number of batch (returned as output parameter)</param>
        /// <param name="TransactionDate">Date of the transaction (returned as output parameter)</param>
        /// <param name="TransactionTime">Time of the transaction (returned as output parameter)</param>
        /// <param name="CardDataSource">Card data source: 0 - card insering (MSR), 1 - card insering (ICC), 2 - card insering (Contactless), 3 - key-in data (PAN), 4 - barcode data.</param> 
        /// <param name="CardNumber">Card number with any keypad type data filling and 8 or 11 digit bank code (returned as output parameter).</param> 
        /// <param name="TidNumber">Terminal number (returned as output parameter)</param>
        /// <param name="MidNumber">Merchant number (returned as output parameter)</param>
        /// <param name="CompanyName">Acceptor name</param> 
        /// <param name="EmvData">TLV container for incoming / outgoing EMV data (returned as output parameter)</param>
        /// <param name="SignatureLine">Signature line indicator (returned as output parameter)</param>
        /// <param name="AcquirerName">Name of the acquirer (returned as output parameter)</param>
        /// <param name="DebitTransactionCount">Number of transactions in batch (returned as output parameter)</param>
        /// <param name="DebitTransactionAmount">Grand total of the amount of transaction in batch (returned as output parameter)</param>
        /// <param name="RefundTransactionCount">>Number of refunds in batch (returned as output parameter)</param>
        /// <param name="RefundTransactionAmount">Grand total of the amount of refunds in batch (returned as output parameter)</param>
        /// <param name="MoreMessages">Flag "More Messages" (Not Used)</param> 
        /// <param name="FullResponseCode">Two-character response code indicating approve or decline the transaction, DialogID, TPLResponseCode. Format: xxxyyyzzz where xxx-POS response code, yyy-dialog ID, zzz- TPL code. (returned as output parameter)</param> 
        /// <param name="TransactionStatus">General outcome of the transaction: Approved, Declined, or TransactionAttemptRequired (returned as output parameter)</param> 
        /// <param name="SpdhTerminalTotals">Terminal specific decode data (returned as output parameter)</param> 
        /// <param name="SpdhHostTotals">Host specific decode data (returned as output parameter)</param>
        /// <param name="PINBlock">The encrypted PIN data: ZPK undertruct Format 0 </param>
        /// <param name="CardholderName">Name of the cardholder (returned as output parameter)</param>
        /// <returns>Function returns a code describing result of the transaction: 0 (Approved) Or 7 (Declined) or 9 (Error).</returns>
        public static int DoTransactionV2(string TerminalId, string SeqNumber, string TransactionType, string PrinterFlag, string CashierId, ref string TransactionNumber, ref int TransactionAmount1, string AmountCurrency, ref string AuthorizationCode, string InputLabel, string InsurancePolicyNumber, ref string InstallmentsNumber, ref string TransactionFlag, ref string BatchNumber, ref string TransactionDate, ref string TransactionTime, ref string CardDataSource, ref string CardNumber, ref string TidNumber, ref string MidNumber, ref string CompanyName, ref string EmvData, ref string SignatureLine, ref string AcquirerName, ref string DebitTransactionCount, ref string DebitTransactionAmount, ref string RefundTransactionCount, ref string RefundTransactionAmount, ref string MoreMessages, ref string FullResponseCode, ref string TransactionStatus, ref string SpdhTerminalTotals, ref string SpdhHostTotals, ref string PINBlock, ref string CardholderName)
        {
            // The fields are copied into a local TransParams that is passed by ref to the
            // connector. After the call, the outputs are copied back into the ref parameters.
            TransParams tp = new TransParams();
            tp.TerminalId = TerminalId;
            tp.SeqNumber = SeqNumber;
            tp.TransactionType = TransactionType;
            tp.PrinterFlag = PrinterFlag;
            tp.CashierId = CashierId;
            tp.TransactionNumber = TransactionNumber;
            tp.TransactionAmount1 = TransactionAmount1;
            tp.AmountCurrency = AmountCurrency;
            tp.AuthorizationCode = AuthorizationCode;
            tp.InputLabel = InputLabel;
            tp.InsurancePolicyNumber = InsurancePolicyNumber;
            tp.InstallmentsNumber = InstallmentsNumber;
            tp.TransactionFlag = TransactionFlag;
            tp.BatchNumber = BatchNumber;
            tp.TransactionDate = TransactionDate;
            tp.TransactionTime = TransactionTime;
            tp.CardDataSource = CardDataSource;
            tp.CardNumber = CardNumber;
            tp.TidNumber = TidNumber;
            tp.MidNumber = MidNumber;
            tp.CompanyName = CompanyName;
            tp.EmvData = EmvData;
            tp.SignatureLine = SignatureLine;
            tp.AcquirerName = AcquirerName;
            tp.DebitTransactionCount = DebitTransactionCount;
            tp.DebitTransactionAmount = DebitTransactionAmount;
            tp.RefundTransactionCount = RefundTransactionCount;
            tp.RefundTransactionAmount = RefundTransactionAmount;
            tp.MoreMessages = MoreMessages;
            tp.FullResponseCode = FullResponseCode;
            tp.TransactionStatus = TransactionStatus;
            tp.SpdhTerminalTotals = SpdhTerminalTotals;
            tp.SpdhHostTotals = SpdhHostTotals;
            tp.PINBlock = PINBlock;
            tp.CardholderName = CardholderName;
            try
            {
                EcrConnectorV2 ecrConn = new EcrConnectorV2();
                ecrConn.EcrConnectorMessageReceived += new EcrConnectorV2.EcrConnectorMessageHandler(EcrConnectorMessageReceived);
                int res = ecrConn.DoTransaction(ref tp);
                TransactionNumber = tp.TransactionNumber;
                TransactionAmount1 = tp.TransactionAmount1;
                AuthorizationCode = tp.AuthorizationCode;
                InstallmentsNumber = tp.InstallmentsNumber;
                TransactionFlag = tp.TransactionFlag;
                BatchNumber = tp.BatchNumber;
                TransactionDate = tp.TransactionDate;
                TransactionTime = tp.TransactionTime;
                CardDataSource = tp.CardDataSource;
                CardNumber = tp.CardNumber;
                TidNumber = tp.TidNumber;
                MidNumber = tp.MidNumber;
                CompanyName = tp.CompanyName;
                EmvData = tp.EmvData;
                SignatureLine = tp.SignatureLine;
                AcquirerName = tp.AcquirerName;
                DebitTransactionCount = tp.DebitTransactionCount;
                DebitTransactionAmount = tp.DebitTransactionAmount;
                RefundTransactionCount = tp.RefundTransactionCount;
                RefundTransactionAmount = tp.RefundTransactionAmount;
                MoreMessages = tp.MoreMessages;
                FullResponseCode = tp.FullResponseCode;
                TransactionStatus = tp.TransactionStatus;
                SpdhTerminalTotals = tp.SpdhTerminalTotals;
                SpdhHostTotals = tp.SpdhHostTotals;
                PINBlock = tp.PINBlock;
                CardholderName = tp.CardholderName;
                return res;
            }
            catch (Exception)
            {
                return 7;
            }
        }

        /// <summary>
		/// Do transaction function for start the communication between ECR Software and POS.
        /// Uses the default serial port settings if the override is not provided
		/// </summary>
        /// <param name="tp">
        /// <para>
        /// Struct of transaction parameters: <para/>
        /// tp.TransactionType = Code indicating type of the sale transaction; <para/>
        /// tp.TransactionAmount1 = Main amount of the sale transaction; <para/>
        /// tp.InstallmentsNumber = If equals "01" this bit indicate the sale with installments; <para/>
        /// tp.ResponseCode = Two-character response code indicating approve or decline the transaction (returned as output parameter); <para/>
        /// tp.CardNumber = Card number with any keypad type data filling and 8 or 11 digit bank code (returned as output parameter); <para/>
        /// tp.TransactionNumber = Transaction number by field POS/Card/Terminal (returned as output parameter); <para/>
        /// tp.TransactionDate = Date of the transaction (returned as output parameter); <para/>
        /// tp.TransactionTime = Time of the transaction (returned as output parameter); <para/>
        /// tp.AcquirerName = Name of the acquirer (returned as output parameter); <para/>
        /// tp.TidNumber = Terminal number (returned as output parameter); <para/>
        /// tp.BatchNumber = Number of batch (returned as output parameter); <para/>
        /// tp.DebitTransactionCount = Number of transactions in batch (returned as output parameter); <para/>
        /// tp.DebitTransactionAmount = Grand total of the amount of transaction in batch (returned as output parameter); <para/>
        /// tp.RefundTransactionCount = Number of refunds in batch (returned as output parameter); <para/>
        /// tp.RefundTransactionAmount = Grand total of the amount of refunds in batch (returned as output parameter); <para/>
        /// tp.SpdhHostTotal = host total line; <para/>
        /// tp.SpdhTerminalTotal = terminal total line; <para/>
        /// tp.SpdhHostTotal = host total line; <para/>
        /// tp.SpdhTerminalTotal = terminal total line; <para/>
        /// tp.CurrencyCode = currency code;<para/>
        /// </para>
        /// <para>
        /// In version 3 are also new members of transaction parameters:<para/>
        /// tp.BusinessDayDate = business day;<para/>
        /// tp.OriginalMessageId = ter id;<para/>
        /// tp.OriginalTransactionDate = merchant id;<para/>
        /// tp.OriginalTransactionTime = cashier number;<para/>
        /// tp.XblockId = card id;<para/>
        /// tp.XblockIndex = room no.;<para/>
        /// tp.CardExpirationDate = card expiration date;<para/>
        /// tp.CardholderName = cardholder name (returnet as output parameter);<para/>
        /// tp.iccData = chip serivce code;<para/>
        /// tp.AcquirerId = bank's identifier (returned as output parameter);
        /// </para>
        /// </param>
        /// <returns>Function returns a code describing result of the transaction: 0 (Approved) Or 7 (Declined) or 9 (Error).</returns>
        public static int DoTransactionV3(ref TransParamsV3 tp)
        {
            // res starts at 7 so that an exception gives the same result as a decline. The
            // exception is written to the standard log as well.
            int res = 7;
            // IsBussy is set before the connector is built and cleared after the catch block. An
            // exception thrown from within the catch block, such as a logging failure, would leave
            // it set.
            IsBussy = true;
            try
            {
                EcrConnectorV3 ecrConn = new EcrConnectorV3();
                ecrConn.EcrConnectorMessageReceived += new EcrConnectorV3.EcrConnectorMessageHandler(EcrConnectorMessageReceived);
                ecrConn.EcrConnectorExtendedMessageReceived += new EcrConnectorV3.EcrConnectorExtendedMessageHandler(EcrConnectorExtendedMessageReceived);
                ecrConn.EcrConnectorAs24MessageReceived += new EcrConnectorV3.EcrConnectorAs24MessageHandler(EcrConnectorAs24MessageReceived);
                // The raw-data handler is attached only if debugging was enabled before the call.
                // Changing the flag during a transaction has no effect until the next call.
                if (EnableRealtimeRawdataDebug)
                {
                    ecrConn.EcrConnectorRawdataEvent += new EcrConnectorV3.EcrConnectorRawdataHandler(EcrConnectorRawdataEvent);
                }
                res = ecrConn.DoTransaction(ref tp);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                EcrLog.WriteException("POS Error COM :", ex);
                res = 7;
            }
            IsBussy = false;
            return res;
        }

        /// <summary>
        /// Same as DoTransactionV3(ref tp), but uses the given serial port name and baud rate.
        /// </summary>
        public static int DoTransactionV3(ref TransParamsV3 tp, string portName, int baudRate)
        {
            int res = 7;
            IsBussy = true;
            try
            {
                EcrConnectorV3 ecrConn = new EcrConnectorV3();
                ecrConn.EcrConnectorMessageReceived += new EcrConnectorV3.EcrConnectorMessageHandler(EcrConnectorMessageReceived);
                ecrConn.EcrConnectorExtendedMessageReceived += new EcrConnectorV3.EcrConnectorExtendedMessageHandler(EcrConnectorExtendedMessageReceived);
                ecrConn.EcrConnectorAs24MessageReceived += new EcrConnectorV3.EcrConnectorAs24MessageHandler(EcrConnectorAs24MessageReceived);
                if (EnableRealtimeRawdataDebug)
                {
                    ecrConn.EcrConnectorRawdataEvent += new EcrConnectorV3.EcrConnectorRawdataHandler(EcrConnectorRawdataEvent);
                }
                res = ecrConn.DoTransaction(ref tp, portName, baudRate);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                EcrLog.WriteException("POS Error COM :", ex);
                res = 7;
            }
            IsBussy = false;
            return res;
        }

        /// <summary>
        /// Same as DoTransactionV3(ref tp), but with full serial framing: data bits, parity and
        /// stop bits.
        /// </summary>
        public static int DoTransactionV3(ref TransParamsV3 tp, string portName, int baudRate, int dataBits, Parity parity, StopBits stopBits)
        {
            int res = 7;
            IsBussy = true;
            try
            {
                EcrConnectorV3 ecrConn = new EcrConnectorV3();
                ecrConn.EcrConnectorMessageReceived += new EcrConnectorV3.EcrConnectorMessageHandler(EcrConnectorMessageReceived);
                ecrConn.EcrConnectorExtendedMessageReceived += new EcrConnectorV3.EcrConnectorExtendedMessageHandler(EcrConnectorExtendedMessageReceived);
                ecrConn.EcrConnectorAs24MessageReceived += new EcrConnectorV3.EcrConnectorAs24MessageHandler(EcrConnectorAs24MessageReceived);
                if (EnableRealtimeRawdataDebug)
                {
                    ecrConn.EcrConnectorRawdataEvent += new EcrConnectorV3.EcrConnectorRawdataHandler(EcrConnectorRawdataEvent);
                }
                res = ecrConn.DoTransaction(ref tp, portName, baudRate, dataBits, parity, stopBits);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                EcrLog.WriteException("POS Error COM :", ex);
                res = 7;
            }
            IsBussy = false;
            return res;
        }

        /// <summary>
        /// Network version of DoTransactionV3. Exceptions are logged under the "ETH" label instead
        /// of "COM".
        /// </summary>
        public static int DoTransactionTcp(ref TransParamsV3 tp)
        {
            int res = 7;
            IsBussy = true;
            try
            {
                EcrConnectorV3 ecrConn = new EcrConnectorV3();
                ecrConn.EcrConnectorMessageReceived += new EcrConnectorV3.EcrConnectorMessageHandler(EcrConnectorMessageReceived);
                ecrConn.EcrConnectorExtendedMessageReceived += new EcrConnectorV3.EcrConnectorExtendedMessageHandler(EcrConnectorExtendedMessageReceived);
                ecrConn.EcrConnectorAs24MessageReceived += new EcrConnectorV3.EcrConnectorAs24MessageHandler(EcrConnectorAs24MessageReceived);
                if (EnableRealtimeRawdataDebug)
                {
                    ecrConn.EcrConnectorRawdataEvent += new EcrConnectorV3.EcrConnectorRawdataHandler(EcrConnectorRawdataEvent);
                }
                res = ecrConn.DoTransactionTcp(ref tp);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                EcrLog.WriteException("POS Error ETH :", ex);
                res = 7;
            }
            IsBussy = false;
            return res;
        }

        /// <summary>
        /// Same as DoTransactionTcp(ref tp), but with the given IP address. Unlike the other entry
        /// points, an exception here is only logged, not written to the console.
        /// </summary>
        public static int DoTransactionTcp(ref TransParamsV3 tp, string ipaddress)
        {
            int res = 7;
            IsBussy = true;
            try
            {
                EcrConnectorV3 ecrConn = new EcrConnectorV3();
                ecrConn.EcrConnectorMessageReceived += new EcrConnectorV3.EcrConnectorMessageHandler(EcrConnectorMessageReceived);
                ecrConn.EcrConnectorExtendedMessageReceived += new EcrConnectorV3.EcrConnectorExtendedMessageHandler(EcrConnectorExtendedMessageReceived);
                ecrConn.EcrConnectorAs24MessageReceived += new EcrConnectorV3.EcrConnectorAs24MessageHandler(EcrConnectorAs24MessageReceived);
                if (EnableRealtimeRawdataDebug)
                {
                    ecrConn.EcrConnectorRawdataEvent += new EcrConnectorV3.EcrConnectorRawdataHandler(EcrConnectorRawdataEvent);
                }
                res = ecrConn.DoTransactionTcp(ref tp, ipaddress);
            }
            catch (Exception ex)
            {
                EcrLog.WriteException("POS Error ETH :", ex);
                res = 7;
            }
            IsBussy = false;
            return res;
        }

        /// <summary>
        /// Returns the DLL version
        /// </summary>
        public static string DLLVersion
        {
            get { return m_DLLVersion; }
        }

        /// <summary>
        /// Returns the Protocol version
        /// </summary>
        public static string ProtocolVersion
        {
            get { return m_ProtocolVersion; }
        }

        /// <summary>
        /// Is sending/receiving data to/from POS in progress
        /// </summary>
        public static bool IsBussy
        {
            get
            {
                return m_isBussy;
            }
            internal set
            {
                m_isBussy = value;
            }
        }

        /// <summary>
        /// When true, all rawdata is passed to Rawdata event in realtime
        /// </summary>
        public static bool EnableRealtimeRawdataDebug
        {
            get
            {
                return m_enableRealtimeRawdataDebug;
            }
            set
            {
                m_enableRealtimeRawdataDebug = value;
            }
        }

        /// <summary>
        /// Encoding of POS messages ("ASCII", "Windows-1250" etc.)
        /// </summary>
        public static string PosMessageEncoding
        {
            get
            {
                return m_posMessageEncoding;
            }
            // The setter updates the shared Configuration value as well as the cached copy, so
            // code that reads Configuration directly sees the change too.
            set
            {
                Configuration.posMessageEncoding = value;
                m_posMessageEncoding = value;
            }
        }

        /// <summary>
        /// Timeout waiting for response message after message is handled (in milliseconds)
        /// </summary>
        public static int FunctionTimeoutMillis
        {
            get
            {
                return m_functionTimeout;
            }
            set
            {
                Configuration.functionTimeout = value;
                m_functionTimeout = value;
            }
        }

        /// <summary>
        /// Timeout waiting for POS's ACK/NAK response when message is sent (in milliseconds)
        /// </summary>
        public static int WaitForAckTimeoutMillis
        {
            get
            {
                return m_waitForAckTimeout;
            }
            set
            {
                Configuration.waitForAckTimeout = value;
                m_waitForAckTimeout = value;
            }
        }

        /// <summary>
        /// IP address of POS with menu showed on its screen
        /// </summary>
        public static string ConfigIpAddress
        {
            get
            {
                return m_configIpAddress;
            }
        }
    }
}
