/*
 * Runs one card-payment exchange with a terminal over a serial port, using frames of STX, body,
 * ETX and LRC that are acknowledged by single ACK or NAK bytes. The static constructor loads port,
 * timeout and logging settings from a flat or XML config file, and initEcrPort then applies them
 * to the port and to two one-shot timers. DoTransaction opens the port and sends a request through
 * SendMessage and ComPortWrite. It then spins until MessageReceived, the DataReceived handler,
 * parses an incoming frame and publishes it in ReceivedEcrMessage. The timer callbacks and the
 * receive handler reach the waiting caller only through static volatile fields, so all calls share
 * one set of state.
 */
using System;
using System.IO.Ports;
using System.Timers;
using ECR.V1;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;

namespace ECR
{
    public static class EcrPortV1
    {
        #region Private Members
        /// <summary>
        /// Single port shared by every call; its settings are applied once, in initEcrPort, and
        /// each transaction only closes and reopens it.
        /// </summary>
        static SerialPort SP = new SerialPort();
        /// <summary>
        /// Written by MessageReceived on the serial event thread and read by DoTransaction's spin
        /// loops, which reset it to null before each wait; volatile so the spinning thread sees the
        /// write.
        /// </summary>
        static volatile EcrMessage ReceivedEcrMessage = null;
        /// <summary>
        /// Per-attempt ACK wait used by ComPortWrite; when it elapses it sets AckTimeOut.
        /// </summary>
        static System.Timers.Timer T1 = new System.Timers.Timer();
        /// <summary>
        /// Whole-transaction limit started by DoTransaction; when it elapses it sets FuncTimeOut,
        /// which ends either response wait.
        /// </summary>
        static System.Timers.Timer T2 = new System.Timers.Timer();
        public static bool ComPortIsOpen = false;
        /// <summary>
        /// Set by MessageReceived when a lone 0x06 or 0x15 byte arrives, and cleared by
        /// ResetAckFlags before each send attempt.
        /// </summary>
        static volatile bool AckReceived = false;
        static volatile bool NackReceived = false;
        static volatile bool AckTimeOut = false;
        static volatile bool FuncTimeOut = false;
        /// <summary>
        /// Set by InvalidInputDataHandler when EcrMessage raises InvalidInputData; DoTransaction
        /// reads it after filling the request and clears it.
        /// </summary>
        static bool invalidInput = false;
        /// <summary>
        /// While false, DoTransaction returns 5 before touching the port, and initEcrPort is never
        /// run.
        /// </summary>
        static bool configFound = false;

        /// <summary>
        /// Raw text from the config file; initEcrPort parses the port and timer values, and a blank
        /// or unparsable entry leaves the SerialPort or Timer default in place.
        /// </summary>
        static string prodKey = "";
        static string portName = "";
        static string baudRate = "";
        static string dataBits = "";
        static string stopBits = "";
        static string parity = "";
        static string retryTimeout = "";
        static string functionTimeout = "";
        static string enableLogging = "";
        static string detailedLogging = "";
        static string sendRespMessage13 = "";
        /// <summary>
        /// Derived once from the matching strings by readConfig or readXMLConfig.
        /// </summary>
        static bool enableLoggingBool = false;
        static bool detailedLoggingBool = false;
        static bool sendRespMessage13Bool = false;

        #endregion

        #region Constructors

        static EcrPortV1()
        {
            // The version text is parsed with the invariant culture, so "2.1" reads as 2.1 on any
            // locale: 2.1 or lower selects the flat ecr.cfg, and 2.2 selects ecrcfg.xml.
            if (Convert.ToDouble(EcrPort.DLLVersion, System.Globalization.CultureInfo.InvariantCulture) <= 2.1) //Versions 1.1 to 2.1
            {
                configFound = readConfig("ecr.cfg");
            }
            else //Versions >= 2.2
            {
                configFound = readXMLConfig("ecrcfg.xml");
            }
            // Without a config file the port, timers and receive handler are never set up.
            if (configFound) initEcrPort();
        }

        #endregion

        #region Initializations
        static void initEcrPort()
        {
            EcrMessage.InvalidInputData += new VoidFuncDelegate(InvalidInputDataHandler);
            int intRetryTimeout = 0;
            // A retry timeout of zero, a negative one or one that is not a number leaves the Timer
            // default of 100 ms.
            int.TryParse(retryTimeout, out intRetryTimeout);
            if (intRetryTimeout > 0) T1.Interval = (double)intRetryTimeout;
            // Non-repeating, so each ACK wait has to arm T1 again by setting Enabled.
            T1.AutoReset = false;
            T1.Elapsed += new ElapsedEventHandler(RetryTimerEvent);

            int intFunctionTimeout = 0;
            int.TryParse(functionTimeout, out intFunctionTimeout);
            if (intFunctionTimeout > 0) T2.Interval = (double)intFunctionTimeout;
            T2.AutoReset = false;
            T2.Elapsed += new ElapsedEventHandler(TimeoutTimerEvent);

            SP.PortName = portName;
            int intBaudRate = 0;
            int.TryParse(baudRate, out intBaudRate);
            if (intBaudRate > 0) SP.BaudRate = intBaudRate;
            int intDataBits = 0;
            int.TryParse(dataBits, out intDataBits);
            // Any data-bits value other than 7 or 8 keeps the port's default.
            if ((intDataBits == 7) || (intDataBits == 8)) SP.DataBits = intDataBits;
            try
            {
                // Enum.Parse accepts a member name such as "One" or numeric text; anything else
                // throws, and the port default is kept.
                SP.StopBits = (StopBits)Enum.Parse(typeof(StopBits), stopBits);
            }
            catch
            {
                //do not set StopBits
            }
            try
            {
                SP.Parity = (Parity)Enum.Parse(typeof(Parity), parity);
            }
            catch
            {
                //do not set Parity
            }

            // A 500 ms read timeout bounds each ReadByte/ReadLine in MessageReceived. A silent
            // terminal then ends the read with a timeout instead of blocking it forever.
            SP.ReadTimeout = 500;
            // With ETX as the line end, ReadLine returns the frame body without the ETX, which
            // leaves the LRC byte as the next byte to read.
            SP.NewLine = COMChars.ETX.ToString();
            SP.DataReceived += new SerialDataReceivedEventHandler(MessageReceived);
        }

        static void InvalidInputDataHandler()
        {
            invalidInput = true;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Runs on the thread that raises DataReceived. Each leading byte decides the case: ACK or
        /// NAK only sets a flag, while STX reads a whole frame, checks its LRC, publishes the
        /// parsed message and answers with ACK or NAK.
        /// </summary>
        static void MessageReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int firstChar = 0;
            int lrc = 0;
            string receivedMessage = "";
            byte[] ACK = new byte[] { (byte)0x06 };
            byte[] NAK = new byte[] { (byte)0x15 };

            try
            {
            do
            {
            // Waits at most ReadTimeout (500 ms) for a byte, then throws TimeoutException.
            firstChar = SP.ReadByte();
            // Bytes other than 0x06, 0x15 and 0x02 fall through without a case and are dropped.
            switch (firstChar)
            {
                case 0x06: //Received ACK
                    if (enableLoggingBool) EcrLog.WriteAckNack("6", false, LogMessageType.ACK, detailedLoggingBool);
                    AckReceived = true;
                    break;

                case 0x15: //Received NACK
                    if (enableLoggingBool) EcrLog.WriteAckNack("15", false, LogMessageType.NAK, detailedLoggingBool);
                    NackReceived = true;
                    break;

                case 0x02: //Received MSG
                    if (enableLoggingBool && detailedLoggingBool) //ECR logging and detailed logging enabled
                    {
                        StringBuilder sb = new StringBuilder();
                        int c = 0;
                        // Slot 0 is the STX time. Bytes fill slots 1..511, and the LRC time goes
                        // one past the ETX slot. A body that reaches 511 bytes without ETX makes
                        // that last index 513, the final slot.
                        int[] clk = new int[514];
                        DateTime startTime = DateTime.Now;
                        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                        stopwatch.Start();
                        clk[0] = 0;
                        int i = 0;
                        // The loop stops at ETX with i at the ETX slot; if 511 bytes arrive
                        // without ETX, i ends at 512 and the next byte is taken as the LRC.
                        for (i = 1; i < 512; i++)
                        {
                            c = SP.ReadByte();
                            clk[i] = stopwatch.Elapsed.Milliseconds;
                            if (c == 0x03)
                            {
                                break;
                            }
                            sb = sb.Append((Char)c);
                        }
                        receivedMessage = sb.ToString();
                        lrc = SP.ReadByte();
                        clk[i + 1] = stopwatch.Elapsed.Milliseconds;
                        // Rebuilds the full frame as STX, body, ETX, LRC only for the detailed log
                        // entry.
                        string extended = receivedMessage.Insert(0, ((Char)2).ToString());
                        extended = extended.Insert(extended.Length, ((Char)3).ToString());
                        extended = extended.Insert(extended.Length, ((Char)lrc).ToString());

                        EcrLog.WriteDetailed(extended.ToString(), false, LogMessageType.MSG, startTime, clk);
                    }
                    else //ECR logging disabled or ECR logging with no detailed logging
                    {
                        receivedMessage = SP.ReadLine();
                        lrc = SP.ReadByte();
                        if (enableLoggingBool) EcrLog.Write(receivedMessage, false, LogMessageType.MSG, lrc);
                    }

                    // The received LRC is checked against the XOR of ETX and every body character.
                    // For the body "AB" that is 0x03 ^ 0x41 ^ 0x42 = 0x00.
                    if (lrc == CalcLRC(receivedMessage)) //LRC OK
                    {
                        // The message is published before the ACK is written, so the waiting
                        // caller can move on while this handler is still writing.
                        ReceivedEcrMessage = EcrMessage.Parse(receivedMessage);

                        SP.Write(ACK, 0, 1);
                        if (enableLoggingBool) EcrLog.WriteAckNack("6", true, LogMessageType.ACK, detailedLoggingBool);
                    }
                    else //LRC ERROR
                    {
                        // On an LRC mismatch the frame is discarded and ReceivedEcrMessage keeps
                        // its value; only NAK is sent back.
                        SP.Write(NAK, 0, 1);
                        if (enableLoggingBool) EcrLog.WriteAckNack("15", true, LogMessageType.NAK, detailedLoggingBool);
                    }
                    break;
            }
            } while (SP.BytesToRead > 0);
            }
            catch (TimeoutException)
            {
                //incomplete message; the resend or the function timeout of the waiter handles it
            }
        }
        #endregion

        #region Timer Events
        /// <summary>
        /// Both timer callbacks only raise a flag; the busy-wait loops that poll the flags act on
        /// it.
        /// </summary>
        static void RetryTimerEvent(object source, ElapsedEventArgs e)
        {
            AckTimeOut = true;
        }

        static void TimeoutTimerEvent(object source, ElapsedEventArgs e)
        {
            FuncTimeOut = true;
        }
        #endregion

        #region ECR Port Functions
        /// <summary>
        /// Return codes: 0 success, 1 port open or write failure, 2 no ACK after three attempts, 3
        /// function timeout, 4 invalid input data, 5 no config file. Only the success path copies
        /// response fields back and closes the port.
        /// </summary>
        internal static int DoTransaction(ref string transactionType, ref int transactionAmount, ref int installments, ref string respCode, ref string pan,
            ref string invoiceNumber, ref string approvalCode, ref string date, ref string time, ref string issuerName, ref string terminalNo,
            ref string batchNumber, ref string transactionCount, ref string transactionTotal, ref string refundCount, ref string refundTotal, ref string activationCode)
        {
            if (!configFound) return 5; //No Configuration File Found

            int work = ComPortOpen();
            if (work == 1) return work; //Unable to Open Port

            int resCode = 0;
            ReceivedEcrMessage = null;
            // FuncTimeOut is cleared first so that a leftover timeout from an earlier call cannot
            // end this wait. Turning Enabled off and then on restarts T2's countdown from its full
            // interval.
            FuncTimeOut = false;
            T2.Enabled = false;
            T2.Enabled = true;
            TransactionType TType;

            try
            {
                // The type is matched by enum member name, or by numeric text; any other text
                // returns 4.
                TType = (TransactionType)Enum.Parse(typeof(TransactionType), transactionType);
            }
            catch
            {
                return 4; //Invalid Input Data
            }
            EcrMessage SendedEcrMessage = new EcrMessage(TType, MessageType.InitiateTransaction);

            SendedEcrMessage.FldTransactionAmount1 = transactionAmount;
            SendedEcrMessage.FldInstallments = installments;
            SendedEcrMessage.FldInvoiceNumber = invoiceNumber;
            SendedEcrMessage.FldActivationCode = activationCode;
            // Cleared after copying into the request, so every early return hands back an empty
            // invoice number.
            invoiceNumber = "";

            // Checked only after all setters have run, and reset here, so one bad field fails this
            // call without affecting the next.
            if (invalidInput)
            {
                invalidInput = false;

                return 4; //Invalid Input Data
            }

            resCode = SendMessage(SendedEcrMessage);
            if (resCode != 0) return resCode;

            while ((ReceivedEcrMessage == null) && (FuncTimeOut == false)) { };
            if (FuncTimeOut == true) //Function Timeout
            {
                FuncTimeOut = false;
                EcrLog.WriteReturn("3 - Failure (Function TimeOut)", detailedLoggingBool);

                return 3;
            }
            // The first frame is held but none of its fields are used; the second frame supplies
            // the results.
            EcrMessage unsolicitedStatusResp = ReceivedEcrMessage;
            ReceivedEcrMessage = null;

            while ((ReceivedEcrMessage == null) && (FuncTimeOut == false)) { };
            if (FuncTimeOut == true) //Function Timeout
            {
                FuncTimeOut = false;
                EcrLog.WriteReturn("3 - Failure (Function TimeOut)", detailedLoggingBool);
                return 3;
            }
            EcrMessage AuthorizationRespMessage = ReceivedEcrMessage;
            ReceivedEcrMessage = null;

            transactionAmount = AuthorizationRespMessage.FldTransactionAmount1;
            installments = AuthorizationRespMessage.FldInstallments;
            respCode = AuthorizationRespMessage.FldRespCode;
            invoiceNumber = AuthorizationRespMessage.FldInvoiceNumber;
            pan = AuthorizationRespMessage.FldPan;
            approvalCode = AuthorizationRespMessage.FldApprovalCode;
            date = AuthorizationRespMessage.FldDate;
            time = AuthorizationRespMessage.FldTime;
            issuerName = AuthorizationRespMessage.FldIssuerName;
            terminalNo = AuthorizationRespMessage.FldTerminalNo;
            batchNumber = AuthorizationRespMessage.FldBatchNumber;
            transactionCount = AuthorizationRespMessage.FldTransactionCount;
            transactionTotal = AuthorizationRespMessage.FldTransactionTotal;
            refundCount = AuthorizationRespMessage.FldRefundCount;
            refundTotal = AuthorizationRespMessage.FldRefundTotal;

            // When enabled, a follow-up frame is sent whose body is only the type field, and it
            // must be ACKed like the request.
            if (sendRespMessage13Bool)
            {
                EcrMessage AuthorizationResult = new EcrMessage(TType, MessageType.AuthorizationResultResp);
                resCode = SendMessage(AuthorizationResult);
                if (resCode != 0) return resCode;
            }
            else
            {
                // ReceivedEcrMessage is set before MessageReceived writes its ACK; this 10 ms
                // pause comes between that point and ComPortClose.
                System.Threading.Thread.Sleep(10);
            }

            if (enableLoggingBool) EcrLog.WriteEnd(detailedLoggingBool);

            ComPortClose();
            return 0;
        }
        #endregion

        #region COM, LRC and ACK Functions
        static int ComPortOpen()
        {
            try
            {
                // Closing first means a port left open by an earlier early return is reopened in a
                // fresh state.
                SP.Close();
                SP.Open();
            }
            catch
            {
                return 1;
            }
            ComPortIsOpen = true;
            return 0;
        }

        static int ComPortClose()
        {
            try
            {
                SP.Close();
            }
            catch
            {
                return 1;
            }
            ComPortIsOpen = false;
            return 0;

        }

        /// <summary>
        /// Makes up to three attempts. Each attempt writes the whole frame and then spins until
        /// ACK, NAK or T1 expiry. Returns 0 on ACK, 1 if a write throws, and 2 after three attempts
        /// with no ACK.
        /// </summary>
        static int ComPortWrite(string MsgString)
        {
            for (int i = 0; i < 3; i++)
            {
                // Flags are reset before the write rather than after it, so an ACK that arrives
                // during the write is not lost.
                ResetAckFlags();

                try
                {
                    if (enableLoggingBool && detailedLoggingBool) //ECR logging and detailed logging enabled
                    {
                        char[] chars = new char[1];

                        int msgLength = MsgString.Length;
                        int[] clk = new int[msgLength];

                        DateTime startTime = DateTime.Now;
                        System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
                        stopwatch.Start();

                        int t = 0;
                        foreach (char c in MsgString)
                        {
                            chars[0] = c;
                            // Each character is written on its own so that its elapsed time can be
                            // logged in clk.
                            SP.Write(chars, 0, 1);
                            clk[t] = stopwatch.Elapsed.Milliseconds;
                            t++;
                        }
                        EcrLog.WriteDetailed(MsgString, true, LogMessageType.MSG, startTime, clk);
                    }
                    else //ECR logging disabled or ECR logging with no detailed logging
                    {
                        // SerialPort.Write(string) converts the text with the port's Encoding.
                        SP.Write(MsgString);
                        if (enableLoggingBool) EcrLog.Write(MsgString, true, LogMessageType.MSG, 0);
                    }
                }
                catch
                {
                    return 1;
                }

                // T1 is armed only after the write completes, so the ACK wait counts from the end
                // of the frame.
                T1.Enabled = true;
                while ((AckReceived == false) && (NackReceived == false) && (AckTimeOut == false)) { };
                T1.Enabled = false;

                // A NAK or a T1 expiry falls through to the next attempt, which resends the same
                // frame.
                if (AckReceived == true)
                {
                    return 0;
                }
            }
            EcrLog.WriteReturn("2 - Failure (No ACK or NACK)", detailedLoggingBool);
            return 2; //Could not receive ACK or NACK
        }

        /// <summary>
        /// The XOR starts at 0x03, so the result covers the body plus ETX but not STX; an empty
        /// body gives 0x03.
        /// </summary>
        static int CalcLRC(string receivedMessage)
        {
            int LRCChar = 0x03;
            foreach (char element in receivedMessage)
            {
                LRCChar = LRCChar ^ Convert.ToInt32(element);
            }
            return LRCChar;
        }

        static void ResetAckFlags()
        {
            AckReceived = false;
            NackReceived = false;
            AckTimeOut = false;
        }
        #endregion

        #region Protocol Functions
        /// <summary>
        /// Builds the body for the message type, appends the LRC computed over the unframed body
        /// (seeded with ETX), and wraps it as STX, body, ETX, LRC. Any other message type sends an
        /// empty body, that is STX, ETX, 0x03.
        /// </summary>
        static int SendMessage(EcrMessage Msg)
        {
            string MessageContents;

            switch (Msg.FldMessageType)
            {
                case MessageType.InitiateTransaction:
                    MessageContents = ComposeTransactionReq(Msg);

                    break;

                case MessageType.AuthorizationResultResp:
                    MessageContents = ComposeAuthorizationAns(Msg);

                    break;

                default:
                    MessageContents = "";
                    break;
            }

            int LRC = CalcLRC(MessageContents);
            MessageContents = MessageContents.Insert(0, COMChars.STX.ToString());
            MessageContents = MessageContents.Insert(MessageContents.Length, COMChars.ETX.ToString());
            MessageContents = MessageContents.Insert(MessageContents.Length, Convert.ToChar(LRC).ToString());

            int work = ComPortWrite(MessageContents);
            return work;
        }

        /// <summary>
        /// Fields go out in a fixed order, each followed by the FS separator, except the cashier
        /// id: it is zero-padded to 4 digits with no separator, so the document id text follows it
        /// directly.
        /// </summary>
        static string ComposeTransactionReq(EcrMessage Msg)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(TypeField(Msg.FldTransactionType, Msg.FldMessageType));
            sb.Append(NumField(Msg.FldEcrNumber, 0, true));
            sb.Append(NumField(Msg.FldEcrReceiptNumber, 0, true));
            // Amounts are left-padded with zeros to 12 digits: 1500 becomes "000000001500"
            // followed by FS.
            sb.Append(NumField(Msg.FldTransactionAmount1, 12, true));
            sb.Append(NumField(Msg.FldTransactionAmount2, 12, true));
            sb.Append(AlphaField(Msg.FldProductCodes, true));
            sb.Append(AlphaField(Msg.FldApprovalCode, true));
            sb.Append(AlphaField(Msg.FldInvoiceNumber, true));
            sb.Append(NumField(Msg.FldCashierId, 4, false));
            sb.Append(AlphaField(Msg.FldDocumentId, true));
            sb.Append(AlphaField(Msg.FldInputLabel, true));
            // Zero or negative installments send an empty field, so only FS is written; 3 becomes
            // "03" followed by FS.
            if (Msg.FldInstallments > 0) sb.Append(NumField(Msg.FldInstallments, 2, true));
            else sb.Append(AlphaField("", true));
            sb.Append(AlphaField(Msg.FldInsurancePolicy, true));
            sb.Append(AlphaField(Msg.FldActivationCode, true));

            return sb.ToString();
        }

        static string ComposeAuthorizationAns(EcrMessage Msg)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(TypeField(Msg.FldTransactionType, Msg.FldMessageType));

            return sb.ToString();
        }

        /// <summary>
        /// Produces the transaction type's enum name, the message type's numeric value and a ".".
        /// If either type is None, only "." is produced.
        /// </summary>
        static string TypeField(TransactionType Ttype, MessageType Mtype)
        {
            if ((Ttype != TransactionType.None) && (Mtype != MessageType.None))
            {
                return Ttype.ToString() + ((int)Mtype).ToString() + ".";
            }
            else
            {
                return ".";
            }
        }

        /// <summary>
        /// A value of -1 marks an absent field, and only the separator, if any, is returned.
        /// Otherwise decPlc is the width that the digits are zero-padded to, and 0 means no
        /// padding.
        /// </summary>
        static string NumField(int val, int decPlc, bool feeldSep)
        {
            string workString = "";
            if (feeldSep) workString = COMChars.FS.ToString();
            if (val == -1) return workString;

            if (decPlc > 0)
            {
                StringBuilder sb = new StringBuilder();
                // A value longer than the width gives a negative count, so no zeros are added and
                // nothing is cut.
                int zeroInsert = decPlc - val.ToString().Length;
                for (int i = 0; i < zeroInsert; i++)
                {
                    sb.Append('0');
                }
                return sb.ToString() + val.ToString() + workString;
            }
            else
            {
                return val.ToString() + workString;
            }
        }

        /// <summary>
        /// An empty value yields just the separator; a null value throws when Length is read.
        /// </summary>
        static string AlphaField(string val, bool feeldSep)
        {
            string workString = "";
            if (feeldSep) workString = COMChars.FS.ToString();
            if (val.Length == 0) return workString;

            return val + workString;
        }

        #region Config Functions
        /// <summary>
        /// Lines starting with ';' are skipped. Every other line is tested against every key, so a
        /// later line for the same key overwrites an earlier one. Returns true whenever the file
        /// exists, even if keys are missing.
        /// </summary>
        static bool readConfig(string cfgFileName)
        {
            if (File.Exists(cfgFileName))
            {
                string line;
                using (StreamReader sr = new StreamReader(cfgFileName))
                {
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (!line.StartsWith(";"))
                        {
                            processLine(line, "Prod_keyE", ref prodKey);
                            processLine(line, "Port_name", ref portName);
                            processLine(line, "Baud_rate", ref baudRate);
                            processLine(line, "Data_bits", ref dataBits);
                            processLine(line, "Stop_bits", ref stopBits);
                            processLine(line, "Parity", ref parity);
                            processLine(line, "Retry_timeout", ref retryTimeout);
                            processLine(line, "Function_timeout", ref functionTimeout);
                            processLine(line, "Enable_logging", ref enableLogging);
                            processLine(line, "Detailed_logging", ref detailedLogging);
                            processLine(line, "Send_RespMessage13", ref sendRespMessage13);
                        }
                    }
                }
                // Only "1", "true", "True" and "TRUE" count as on; any other text, including an
                // empty one, is off.
                if ((enableLogging == "1") || (enableLogging == "true") || (enableLogging == "True") || (enableLogging == "TRUE")) enableLoggingBool = true;
                else enableLoggingBool = false;
                if ((detailedLogging == "1") || (detailedLogging == "true") || (detailedLogging == "True") || (detailedLogging == "TRUE")) detailedLoggingBool = true;
                else detailedLoggingBool = false;
                if ((sendRespMessage13 == "1") || (sendRespMessage13 == "true") || (sendRespMessage13 == "True") || (sendRespMessage13 == "TRUE")) sendRespMessage13Bool = true;
                else sendRespMessage13Bool = false;

                return true;
            }
            else
            {
                return false;
            }
        }

        static bool readXMLConfig(string cfgFileName)
        {
            if (File.Exists(cfgFileName))
            {
                // Each key reloads and reparses the whole file; a missing node yields "".
                prodKey = readDataFromXML(cfgFileName, "/Configuration/ProductKey/Prod_keyE");
                portName = readDataFromXML(cfgFileName, "/Configuration/COMport/Port_name");
                baudRate = readDataFromXML(cfgFileName, "/Configuration/COMport/Baud_rate");
                dataBits = readDataFromXML(cfgFileName, "/Configuration/COMport/Data_bits");
                stopBits = readDataFromXML(cfgFileName, "/Configuration/COMport/Stop_bits");
                parity = readDataFromXML(cfgFileName, "/Configuration/COMport/Parity");
                retryTimeout = readDataFromXML(cfgFileName, "/Configuration/TimeOut/Retry_timeout");
                functionTimeout = readDataFromXML(cfgFileName, "/Configuration/TimeOut/Function_timeout");
                enableLogging = readDataFromXML(cfgFileName, "/Configuration/Log/Enable_logging");
                detailedLogging = readDataFromXML(cfgFileName, "/Configuration/Log/Detailed_logging");
                sendRespMessage13 = readDataFromXML(cfgFileName, "/Configuration/ProtocolV1/Send_RespMessage13");

                if ((enableLogging == "1") || (enableLogging == "true") || (enableLogging == "True") || (enableLogging == "TRUE")) enableLoggingBool = true;
                else enableLoggingBool = false;
                if ((detailedLogging == "1") || (detailedLogging == "true") || (detailedLogging == "True") || (detailedLogging == "TRUE")) detailedLoggingBool = true;
                else detailedLoggingBool = false;
                if ((sendRespMessage13 == "1") || (sendRespMessage13 == "true") || (sendRespMessage13 == "True") || (sendRespMessage13 == "TRUE")) sendRespMessage13Bool = true;
                else sendRespMessage13Bool = false;

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The line must start with the key. The key is cut off, every '=' becomes a space,
        /// anything from the first ';' is dropped, and the rest is trimmed. For example "Baud_rate
        /// = 9600 ; fast" gives "9600". A literal backslash-n becomes a newline.
        /// </summary>
        static int processLine(string line, string propertyName, ref string value)
        {
            int count = propertyName.Length;
            if (line.StartsWith(propertyName))
            {
                line = line.Remove(0, count);
                line = line.Replace('=', ' ');
                int commentIndex = line.IndexOf(';');
                count = line.Length;
                if (commentIndex != -1) line = line.Remove(commentIndex, count - commentIndex);
                line = line.Trim();
                line = line.Replace("\\n", "\n");
                value = line;
                return 0;
            }
            else return 1;
        }

        static string calculateProdKey()
        {
            string productName = "SYVAFEN POS-ECR DLL";
            string productNameAndActCode = "";
            string productKey = "";
            productNameAndActCode = productName + hwid.getActCode();
            productKey = hwid.GetMD5(productNameAndActCode).Substring(11, 12).ToUpper();

            return productKey;
        }

        static string readDataFromXML(string filename, string singleNode)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(filename);
                // The absolute path resolves from the document root. When the node is absent, node
                // is null and reading InnerText throws, which the catch turns into "".
                XmlNode node = xmlDoc.DocumentElement.SelectSingleNode(singleNode);
                return node.InnerText;
            }
            catch (Exception)
            {
                return "";
            }
        }

        #endregion

        #endregion
    }

}
