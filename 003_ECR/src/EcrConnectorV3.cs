/*
 * Runs one transaction between the register and a payment terminal over a serial or TCP link and
 * returns a ResponseCodes value. Each DoTransaction overload first checks that configuration was
 * read and that the request in TransParamsV3 is valid. It then builds a port object in a static
 * field and hands it to the matching process method. Process writes the request, waits for a
 * one-character ACK, then reads terminal messages one by one, acknowledging each, raising the
 * events below and copying results into the caller's TransParamsV3 until an error, cancel,
 * function or final result message ends the run. Port, wait handle, timeout and cancel state are
 * static fields that process resets on entry and rereads after each wait on the port, so two runs
 * at once would share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.IO.Ports;

namespace ECR
{
    /// <summary>
    /// Holds the events that report terminal messages and raw traffic; the port, wait handle,
    /// timeout and cancel and hold state are static, so every instance reads and writes the same
    /// values, while terminalResponseCount belongs to each instance.
    /// </summary>
    class EcrConnectorV3
    {
        // ------------------------------------------ WEITERE VARIABLE -------------------------------------- //
        private Int32 terminalResponseCount = 1;
        // -------------------------------------------------------------------------------------------------- //
        internal static CommunicationPortV3 comPort = null;
        /// <summary>
        /// Set by the two TCP DoTransaction overloads and passed to the TCP process method; like
        /// comPort it is static and shared by all instances.
        /// </summary>
        internal static TcpConnector comPortTcp = null;
        /// <summary>
        /// Replaced by a fresh unsignaled event at the start of each process call and reset after
        /// each wait on the port; this class only creates and resets it and never waits on it or
        /// signals it.
        /// </summary>
        internal static AutoResetEvent progress;
        /// <summary>
        /// Cleared at the start of process and read after waitForAck and waitForMessage to tell a
        /// timeout apart from other port failures; nothing in this class sets it to true.
        /// </summary>
        internal static bool timeout;

        /// <summary>
        /// Process clears it on entry. While it equals 9 and no cancel has been performed, the
        /// outer loop writes nothing and only waits for an ACK again.
        /// </summary>
        internal static int CancelTransactionFlag = 0; // != 0 when ECR sends cancel message (i.e. while operator is pressing cancel key)
        /// <summary>
        /// Process clears it before each waitForMessage and checks it afterwards; when it has
        /// turned true during the wait, the read loop is left and the next outer pass writes the
        /// cancel frame instead of the request.
        /// </summary>
        internal static bool CancelTransactionPerformed = false; // ==true when cancel transaction has been performed
        
        /// <summary>
        /// The serial process resets it to null and the TCP process to "0"; it becomes "54" only
        /// when a hold-with-code message carries that code and an extended-message handler is
        /// subscribed.
        /// </summary>
        internal static string HoldMessageCode = null; // == null when there is no hold message   



        /// <summary>
        /// Raised for hold, error and cancel messages with the message identifier and display text,
        /// and only when a handler is subscribed.
        /// </summary>
        public event EcrConnectorMessageHandler EcrConnectorMessageReceived;
        public delegate void EcrConnectorMessageHandler(string messageIdentifier, string message);

        /// <summary>
        /// Contains three attributes: <b>trace number or any other number, method name and parameter list</b>
        /// </summary>
        public event EcrConnectorExtendedMessageHandler EcrConnectorExtendedMessageReceived;
        public delegate void EcrConnectorExtendedMessageHandler(string messageIdentifier, string code, string message);
        
        /// <summary>
        /// Contains four attributes: <b>track2 code, display message, timeout and fallback</b>
        /// </summary>
        public event EcrConnectorAs24MessageHandler EcrConnectorAs24MessageReceived;
        /// <summary>
        /// Raised for an AS24 message with its identifier, track2 data, display text and bfoc
        /// value; subscribing also decides whether sendAs24 is called.
        /// </summary>
        public delegate void EcrConnectorAs24MessageHandler(string messageIdentifier, string track2data, string message, string bfoc);

        /// <summary>
        /// Raised for a function message, which ends the run with SUCCESS without changing tp.
        /// </summary>
        public event EcrConnectorFunctionMessageHandler EcrConnectorFunctionMessageReceived;
        public delegate void EcrConnectorFunctionMessageHandler(string messageIdentifier, string code, string message);

        /// <summary>
        /// Returns all sent and received data 
        /// </summary>
        public event EcrConnectorRawdataHandler EcrConnectorRawdataEvent = delegate { };
        /// <summary>
        /// The event field starts as an empty delegate, so process invokes it without a null check;
        /// it fires only while EcrPort.EnableRealtimeRawdataDebug is set, once for each frame or
        /// single control character sent or received.
        /// </summary>
        public delegate void EcrConnectorRawdataHandler(EcrPort.DataDirection direction, Byte[] rawdata);


        // ------------------------------------------ CANCEL MODULE --------------------------------------- //
        private static char[] ReturnCancelCommand()
        {
            // Builds the fixed cancel frame: two STX characters, the digits 2 and 3, six zeros,
            // ETX and a trailing LRC character.
            List<char> cancelCommand = new List<char>();
            cancelCommand.Add(COMChars.STX);
            cancelCommand.Add(COMChars.STX);
            cancelCommand.Add('2');
            cancelCommand.Add('3');
            cancelCommand.Add('0');
            cancelCommand.Add('0');
            cancelCommand.Add('0');
            cancelCommand.Add('0');
            cancelCommand.Add('0');
            cancelCommand.Add('0');
            cancelCommand.Add(COMChars.ETX);

            // The LRC covers everything from the second STX through ETX: the list holds 11
            // characters at this point, so GetRange(1, 10) takes indices 1 to 10 and leaves out
            // the first STX. Appending the result gives a 12-character frame.
            char cancelLRC = LRC.calculate(cancelCommand.GetRange(1, cancelCommand.Count - 1).ToArray());
            cancelCommand.Add(cancelLRC);
           

            // A new array is built on every call; process calls this once to write the frame and
            // again to trace it.
            return cancelCommand.ToArray();
        }

        /// <summary>
        /// Serial transaction using the parameterless CommunicationPortV3 constructor for its port
        /// settings. It returns CFG_FILE_MISSING or INVALID_INPUT before any port object is
        /// created.
        /// </summary>
        internal Int32 DoTransaction(ref TransParamsV3 tp)
        {
            if (!Configuration.isReadFRomFile)
                return ResponseCodes.CFG_FILE_MISSING;

            if (!ECR2POSMessage_00V3.isValid(tp))
                return ResponseCodes.INVALID_INPUT;
            try
            {
                comPort = new CommunicationPortV3();
            }
            catch (Exception)
            {
                // If the constructor throws, the assignment never happens, so the static field
                // still holds whatever it held before; that earlier object is what gets disposed
                // here before the field is cleared.
                comPort?.Dispose();
                comPort = null;
                return ResponseCodes.COM_UNAVAILABLE;
            }
            // From here process owns the port and closes it before each of its returns.
            return process(ref tp, comPort);
        }

        /// <summary>
        /// Shorthand for 8 data bits, no parity and one stop bit.
        /// </summary>
        internal Int32 DoTransaction(ref TransParamsV3 tp, string portName, int baudRate)
        {
            return DoTransaction(ref tp, portName, baudRate, 8, Parity.None, StopBits.One);
        }

        /// <summary>
        /// Same checks as the parameterless overload, but the port is built from the given serial
        /// settings; a constructor that throws yields COM_UNAVAILABLE.
        /// </summary>
        internal Int32 DoTransaction(ref TransParamsV3 tp, string portName, int baudRate, int dataBits, Parity parity, StopBits stopBits)
        {
            if (!Configuration.isReadFRomFile)
                return ResponseCodes.CFG_FILE_MISSING;

            if (!ECR2POSMessage_00V3.isValid(tp))
                return ResponseCodes.INVALID_INPUT;
            try
            {
                comPort = new CommunicationPortV3(portName, baudRate, dataBits, parity, stopBits);
            }
            catch (Exception)
            {
                comPort?.Dispose();
                comPort = null;
                return ResponseCodes.COM_UNAVAILABLE;
            }
            return process(ref tp, comPort);
        }

        /// <summary>
        /// TCP variant using the parameterless TcpConnector constructor; a failure to connect is
        /// reported later by process as the value openPort returns.
        /// </summary>
        internal Int32 DoTransactionTcp(ref TransParamsV3 tp)
        {
            if (!Configuration.isReadFRomFile)
                return ResponseCodes.CFG_FILE_MISSING;

            if (!ECR2POSMessage_00V3.isValid(tp))
                return ResponseCodes.INVALID_INPUT;

            try
            {
                comPortTcp = new TcpConnector();

            }
            catch (Exception)
            {
                comPortTcp?.Dispose();
                comPortTcp = null;
                return ResponseCodes.COM_UNAVAILABLE;
            }

            return process(ref tp, comPortTcp);
        }

        /// <summary>
        /// Same as the parameterless TCP overload, but the connector is built for the given
        /// address.
        /// </summary>
        internal Int32 DoTransactionTcp(ref TransParamsV3 tp, string ipaddress)
        {
            if (!Configuration.isReadFRomFile)
                return ResponseCodes.CFG_FILE_MISSING;

            if (!ECR2POSMessage_00V3.isValid(tp))
                return ResponseCodes.INVALID_INPUT;

            try
            {
                comPortTcp = new TcpConnector(ipaddress);
            }
            catch (Exception)
            {
                comPortTcp?.Dispose();
                comPortTcp = null;
                return ResponseCodes.COM_UNAVAILABLE;
            }

            return process(ref tp, comPortTcp);
        }


        //Processing method
        //---------------------------------------------------------------------------------------------
        internal Int32 process(ref TransParamsV3 tp, CommunicationPortV3 comPort)
        {
            // Counts waits for ACK that ended with a failed port call and a set timeout flag; the
            // third one ends the run with NO_ACK_OR_NACK.
            Int32 NoAckCounter = 0; //error counter for missing ACK/NACK-Response

            // Every run replaces the shared wait handle and clears timeout, the result-message
            // counter and the cancel and hold state left by an earlier run.
            progress = new AutoResetEvent(false);
            timeout = false;
            terminalResponseCount = 1;

            HoldMessageCode = null;
            CancelTransactionFlag = 0;
            CancelTransactionPerformed = false;

            // The request is built once from tp and written again on every outer pass that writes
            // it.
            ECR2POSMessage_00V3 message = ECR2POSMessage_00V3.create(tp);

            // A failed open is reported as COM_UNAVAILABLE whatever code openPort returned; the
            // TCP process passes its code through.
            Int32 openPortResult = comPort.openPort();

            if (openPortResult != ResponseCodes.SUCCESS)
            {
                comPort.closePort();
                comPort.Dispose();
                // The parameter named comPort hides the static field of the same name, so this and
                // the other null assignments in process clear only the parameter, not
                // EcrConnectorV3.comPort.
                comPort = null;

                return ResponseCodes.COM_UNAVAILABLE;
            }

            char progressResult;

            // Each pass writes the request or the cancel frame, waits for a one-character reply
            // and, on ACK, reads terminal messages until the run ends; a pass without an ACK leads
            // to another write.
            while (true)
            {
                // write message to COM port
                if (CancelTransactionPerformed == true)
                {
                    // A cancel seen during the previous read loop replaces the request with the
                    // cancel frame on this pass.
                    comPort.writeCancelMessage(ReturnCancelCommand());
                }
                else if (CancelTransactionFlag != 9)
                {
                    // With CancelTransactionFlag equal to 9 nothing is written, yet the code below
                    // still waits for an ACK.
                    comPort.writeMessage(message);
                }
                // The write result is read from the static CommunicationPortV3.success flag rather
                // than from a return value.
                if (CommunicationPortV3.success == false)
                {
                    comPort.closePort();
                    comPort = null;

                    return ResponseCodes.COM_UNAVAILABLE;
                }

                // The trace repeats the same choice as the write, so it reports what was sent on
                // this pass.
                if (EcrPort.EnableRealtimeRawdataDebug)
                {
                    if (CancelTransactionPerformed == true)
                    {
                        // The cancel frame is a char array and is turned into bytes with the
                        // ISO-8859-2 encoding for the trace.
                        EcrConnectorRawdataEvent(EcrPort.DataDirection.ECR2POS, System.Text.Encoding.GetEncoding("ISO-8859-2").GetBytes(ReturnCancelCommand()));
                    }
                    else if (CancelTransactionFlag != 9)
                    {
                        EcrConnectorRawdataEvent(EcrPort.DataDirection.ECR2POS, message.toByteArray());
                    }
                }

                comPort.waitForAck();

                // A failure without a timeout ends the run; a timeout only raises NoAckCounter,
                // and the pass goes on to inspect readResult.
                if (CommunicationPortV3.success == false && timeout == false)
                {
                    comPort.closePort();
                    comPort = null;

                    return ResponseCodes.COM_UNAVAILABLE;
                }
                else if (CommunicationPortV3.success == false && timeout == true)
                {
                    NoAckCounter++;
                }
                // Drops any signal still pending on the shared event before the next wait.
                progress.Reset();


                try
                {
                    // readResult is an object here: a boxed int is unboxed, narrowed to ushort and
                    // then to char, and any other boxed type throws InvalidCastException, which
                    // the catch turns into POS_ERROR. A null result becomes character 0.
                    progressResult = CommunicationPortV3.readResult != null ? (char)(ushort)(int)CommunicationPortV3.readResult : (char)0;

                    if (EcrPort.EnableRealtimeRawdataDebug && CommunicationPortV3.readResult != null)
                    {
                        // Convert.ToByte throws OverflowException for characters above 255, which
                        // also lands in the catch below.
                        EcrConnectorRawdataEvent(EcrPort.DataDirection.POS2ECR, new Byte[] { Convert.ToByte(progressResult) });
                    }
                }
                catch (Exception)
                {
                    comPort.closePort();
                    comPort.Dispose();
                    comPort = null;

                    return ResponseCodes.POS_ERROR;
                }

                // Only an in-time ACK starts the read loop. A NAK, another character, a null
                // result or a timeout falls through to the NoAckCounter check; a reply other than
                // ACK that arrives in time does not raise the counter, so the request is simply
                // written again.
                if (!timeout && CommunicationPortV3.readResult != null && COMChars.ACK.Equals(progressResult))
                {
                    // restartAfterCancel sends the outer loop back to write the cancel frame;
                    // poS2ECR_10 keeps the last result message for the step after the loop.
                    bool restartAfterCancel = false;
                    POS2ECRMessage_10V3 poS2ECR_10 = null;

                    // Reads one terminal message per pass, answers it with NAK or ACK and
                    // dispatches on its type; only a result message whose further-messages flag is
                    // not "1" leaves the loop with a result.
                    while (true)
                    {
                        // Cleared before each wait so that a true value afterwards means the
                        // cancel happened during this wait.
                        CancelTransactionPerformed = false;
                        comPort.waitForMessage();

                        if (CancelTransactionPerformed == true)
                        {
                            restartAfterCancel = true;
                            break;
                        }

                        if (CommunicationPortV3.success == false && timeout == false)
                        {
                            comPort.closePort();
                            comPort = null;

                            return ResponseCodes.COM_UNAVAILABLE;
                        }

                        progress.Reset();

                        // A timeout while waiting for a terminal message ends the run at once,
                        // unlike a timeout while waiting for the ACK.
                        if (timeout)
                        {
                            comPort.closePort();
                            comPort = null;

                            return ResponseCodes.FUNCTION_TIMEOUT;
                        }

                        // readResult holds the received message as a char array here, unlike the
                        // boxed int read after waitForAck.
                        char[] readValue = (char[])CommunicationPortV3.readResult;
                        POS2ECRMessageV3 fromPoS = POS2ECRMessageV3.create(readValue);

                        if (EcrPort.EnableRealtimeRawdataDebug)
                        {
                            Int32 k = 0;
                            Byte[] helparray = new Byte[readValue.Length];
                            foreach (char item in readValue)
                            {
                                try
                                {
                                    // The index has already advanced when Convert.ToByte throws,
                                    // so a character above 255 leaves a 0 in its slot and the
                                    // array keeps the message length; a 10-character message with
                                    // one such character yields 10 bytes, one of them 0.
                                    helparray[k++] = Convert.ToByte(item);
                                }
                                catch (OverflowException)
                                {
                                    continue;
                                }
                            }
                            EcrConnectorRawdataEvent(EcrPort.DataDirection.POS2ECR, helparray);
                        }

                        if (!fromPoS.isValid()) //negative response - buffer protective bar missing or invalid LRC
                        {
                            // After a NAK nothing is dispatched and the counter is unchanged; the
                            // loop waits for the terminal to send the message again.
                            comPort.sendNAK();

                            if (EcrPort.EnableRealtimeRawdataDebug)
                            {
                                EcrConnectorRawdataEvent(EcrPort.DataDirection.ECR2POS, new Byte[] { Convert.ToByte(COMChars.NAK) });
                            }

                            if (CommunicationPortV3.success == false)
                            {
                                comPort.closePort();
                                comPort = null;

                                return ResponseCodes.COM_UNAVAILABLE;
                            }
                        }
                        else // positive response
                        {
                            // Every valid message is acknowledged first, including those that end
                            // the run below.
                            comPort.sendACK();

                            if (CommunicationPortV3.success == false)
                            {
                                comPort.closePort();
                                comPort = null;

                                return ResponseCodes.COM_UNAVAILABLE;
                            }

                            if (EcrPort.EnableRealtimeRawdataDebug)
                            {
                                EcrConnectorRawdataEvent(EcrPort.DataDirection.ECR2POS, new Byte[] { Convert.ToByte(COMChars.ACK) });
                            }

                            // Hold messages only inform the caller; the loop then waits for the
                            // next message.
                            if (fromPoS.isHold())
                            {
                                if (EcrConnectorMessageReceived != null)
                                {
                                    // Each cast relies on create having returned the subclass that
                                    // matches the type check above it.
                                    POS2ECRMessage_20V3 poS2ECR_20 = (POS2ECRMessage_20V3)fromPoS;
                                    EcrConnectorMessageReceived(poS2ECR_20.identifier, poS2ECR_20.displayMessage);
                                }
                            }
                            else if (fromPoS.isError())
                            {
                                if (EcrConnectorMessageReceived != null)
                                {
                                    POS2ECRMessage_22V3 poS2ECR_22 = (POS2ECRMessage_22V3)fromPoS;
                                    EcrConnectorMessageReceived(poS2ECR_22.identifier, poS2ECR_22.displayMessage);
                                }
                                comPort.closePort();
                                comPort = null;

                                return ResponseCodes.POS_ERROR;
                            }
                            else if (fromPoS.isHoldWithCode())
                            {
                                if (EcrConnectorExtendedMessageReceived != null)
                                {
                                    POS2ECRMessage_25V3 poS2ECR_25 = (POS2ECRMessage_25V3)fromPoS;
                                    EcrConnectorExtendedMessageReceived(poS2ECR_25.identifier, poS2ECR_25.code, poS2ECR_25.displayMessage);

                                    // The check sits inside the null test, so "54" is recorded
                                    // only when an extended-message handler is subscribed.
                                    if (poS2ECR_25.code == "54")
                                    {
                                        HoldMessageCode = poS2ECR_25.code;
                                    }
                                }
                            }
                            else if (fromPoS.isErrorWithCode())
                            {
                                if (EcrConnectorExtendedMessageReceived != null)
                                {
                                    POS2ECRMessage_26V3 poS2ECR_26 = (POS2ECRMessage_26V3)fromPoS;
                                    EcrConnectorExtendedMessageReceived(poS2ECR_26.identifier, poS2ECR_26.code, poS2ECR_26.displayMessage);
                                }
                                comPort.closePort();
                                comPort = null;

                                return ResponseCodes.POS_ERROR;
                            }
                            else if (fromPoS.isAs24())
                            {
                                // sendAs24 is called only when a handler is subscribed; either way
                                // the loop continues reading.
                                if (EcrConnectorAs24MessageReceived != null)
                                {
                                    POS2ECRMessage_27V3 poS2ECR_27 = (POS2ECRMessage_27V3)fromPoS;
                                    EcrConnectorAs24MessageReceived(poS2ECR_27.identifier, poS2ECR_27.track2data, poS2ECR_27.displayMessage, poS2ECR_27.bfoc);
                                    comPort.sendAs24();
                                    if (EcrPort.EnableRealtimeRawdataDebug)
                                    {
                                        // The trace receives this fixed byte array, not bytes
                                        // captured from sendAs24.
                                        Byte[] rawAs24ack = new Byte[] { 0x02, 0x32, 0x38, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x03, 0x0E };
                                        EcrConnectorRawdataEvent(EcrPort.DataDirection.ECR2POS, rawAs24ack);
                                    }
                                }
                            }
                            else if (fromPoS.isCancel())
                            {
                                // A cancel message from the terminal ends the run with
                                // TRANSACTION_CANCELED after clearing the cancel request.
                                if (EcrConnectorMessageReceived != null)
                                {
                                    POS2ECRMessage_24V3 poS2ECR_24 = (POS2ECRMessage_24V3)fromPoS;
                                    EcrConnectorMessageReceived(poS2ECR_24.identifier, poS2ECR_24.displayMessage);
                                }
                                comPort.closePort();
                                comPort = null;

                                CancelTransactionFlag = 0;
                                return ResponseCodes.TRANSACTION_CANCELED;
                            }
                            else if (fromPoS.isFunctionMessage())
                            {
                                if (EcrConnectorFunctionMessageReceived != null)
                                {
                                    POS2ECRMessage_32V3 poS2ECR_32 = (POS2ECRMessage_32V3)fromPoS;
                                    EcrConnectorFunctionMessageReceived(poS2ECR_32.identifier, poS2ECR_32.code, poS2ECR_32.displayMessage);
                                }
                                // A function message ends the run with SUCCESS without touching
                                // tp.
                                comPort.closePort();
                                comPort = null;
                                return ResponseCodes.SUCCESS;
                            }
                            else //positive response
                            {
                                // Any valid message not matched above is treated as a result
                                // message, and updateTransactionParams writes its fields into tp
                                // for each one.
                                poS2ECR_10 = (POS2ECRMessage_10V3)fromPoS;
                                poS2ECR_10.updateTransactionParams(ref tp);
                                // Flag "1" means another message follows: the current item goes
                                // into tp and the loop reads on. Type 30 to 34 adds a total item,
                                // 1 to 29 a transaction item, and any other value adds nothing.
                                if ("1".Equals(poS2ECR_10.moreMessagesFlag))
                                {
                                    if ((Convert.ToInt16(poS2ECR_10.transactionType) >= 30) && (Convert.ToInt16(poS2ECR_10.transactionType) < 35))
                                    {
                                        tp.addTotalItem(poS2ECR_10.getCurrentTotal());
                                    }
                                    else if ((Convert.ToInt16(poS2ECR_10.transactionType) > 0) && (Convert.ToInt16(poS2ECR_10.transactionType) < 30))
                                    {
                                        tp.addTransItem(poS2ECR_10.getCurrentTrans());
                                    }
                                    // Counts result messages; it stays 1 for a result sent as a
                                    // single message.
                                    terminalResponseCount++;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Back to the outer loop, which writes the cancel frame because
                    // CancelTransactionPerformed is still true.
                    if (restartAfterCancel)
                    {
                        continue;
                    }

                    // The last message of a multi-message result is added here, since the loop
                    // left without adding it. Example: flags 1, 1, 0 add two items in the loop,
                    // raise the count to 3 and add the third here; a single message with flag 0
                    // leaves the count at 1 and adds no item.
                    if ("0".Equals(poS2ECR_10.moreMessagesFlag) && terminalResponseCount > 1)
                    {
                        if ((Convert.ToInt16(poS2ECR_10.transactionType) >= 30) && (Convert.ToInt16(poS2ECR_10.transactionType) < 35))
                        {
                            tp.addTotalItem(poS2ECR_10.getCurrentTotal());
                        }
                        else if ((Convert.ToInt16(poS2ECR_10.transactionType) > 0) && (Convert.ToInt16(poS2ECR_10.transactionType) < 30))
                        {
                            tp.addTransItem(poS2ECR_10.getCurrentTrans());
                        }
                    }
                    comPort.closePort();
                    comPort = null;

                    return ResponseCodes.SUCCESS;
                }
                else if (NoAckCounter == 3)
                {
                    // Reached on the third ACK timeout; until then each pass writes again.
                    comPort.closePort();
                    comPort = null;

                    return ResponseCodes.NO_ACK_OR_NACK;
                }
            }
        }
        //---------------------------------------------------------------------------------------------


        //Processing method
        //---------------------------------------------------------------------------------------------
        internal Int32 process(ref TransParamsV3 tp, TcpConnector comPort)
        {
            // Counts outer passes that end without an in-time ACK and without a failed port call;
            // the third one ends the run with NO_ACK_OR_NACK.
            Int32 NoAckCounter = 0; //error counter for missing ACK/NACK-Response

            // Same reset of shared state as the serial process.
            progress = new AutoResetEvent(false);
            timeout = false;
            terminalResponseCount = 1;

            HoldMessageCode = null;
            CancelTransactionFlag = 0;
            CancelTransactionPerformed = false;
            // On this path HoldMessageCode starts the run as "0" rather than null.
            HoldMessageCode = "0";

            ECR2POSMessage_00V3 message = ECR2POSMessage_00V3.create(tp);

            // Unlike the serial process, a failed open returns openPortResult itself.
            Int32 openPortResult = comPort.openPort();

            if (openPortResult != ResponseCodes.SUCCESS)
            {
                comPort.closePort();
                comPort.Dispose();
                // As in the serial process, the null assignments clear only the parameter; neither
                // static port field changes.
                comPort = null;

                return openPortResult;
            }

            char progressResult;

            // Same write, ACK and read cycle as the serial process, with POS_SOCKET_UNREACHABLE
            // for port failures.
            while (true)
            {
                // write message to TCP port
                if (CancelTransactionPerformed == true)
                {
                    comPort.writeCancelMessage(ReturnCancelCommand());
                }
                else if (CancelTransactionFlag != 9)
                {
                    comPort.writeMessage(message);
                }
                if (TcpConnector.success == false)
                {
                    comPort.closePort();
                    comPort = null;

                    return ResponseCodes.POS_SOCKET_UNREACHABLE;
                }


                if (EcrPort.EnableRealtimeRawdataDebug)
                {
                    if (CancelTransactionPerformed == true)
                    {
                        EcrConnectorRawdataEvent(EcrPort.DataDirection.ECR2POS, System.Text.Encoding.GetEncoding("ISO-8859-2").GetBytes(ReturnCancelCommand()));
                    }
                    else if (CancelTransactionFlag != 9)
                    {
                        EcrConnectorRawdataEvent(EcrPort.DataDirection.ECR2POS, message.toByteArray());
                    }
                }

                comPort.waitForAck();

                if (TcpConnector.success == false && timeout == false)
                {
                    comPort.closePort();
                    comPort = null;

                    return ResponseCodes.POS_SOCKET_UNREACHABLE;
                }
                else if (TcpConnector.success == false && timeout == true)
                {
                    // Here an ACK timeout ends the run at once, so the counter at the end of the
                    // pass only sees replies that came back in time.
                    comPort.closePort();
                    comPort.Dispose();
                    comPort = null;

                    return ResponseCodes.NO_ACK_OR_NACK;
                }

                progress.Reset();

                try
                {
                    // Same boxed-int conversion as the serial path; an unboxing or byte conversion
                    // failure gives POS_ERROR.
                    progressResult = TcpConnector.readResult != null ? (char)(ushort)(int)TcpConnector.readResult : (char)0;

                    if (EcrPort.EnableRealtimeRawdataDebug && TcpConnector.readResult != null)
                    {
                        EcrConnectorRawdataEvent(EcrPort.DataDirection.POS2ECR, new Byte[] { Convert.ToByte(progressResult) });
                    }
                }
                catch (Exception)
                {
                    comPort.closePort();
                    comPort.Dispose();
                    comPort = null;

                    return ResponseCodes.POS_ERROR;

                }

                // Only an in-time ACK enters the read loop; anything else falls to the counter at
                // the end of the pass.
                if (!timeout && TcpConnector.readResult != null && COMChars.ACK.Equals(progressResult))
                {
                    // This block is handled like the serial read loop.
                    bool restartAfterCancel = false;
                    POS2ECRMessage_10V3 poS2ECR_10 = null;

                    while (true)
                    {
                        // Cleared before each wait so that a cancel during the wait can be
                        // detected.
                        CancelTransactionPerformed = false;
                        comPort.waitForMessage();


                        if (CancelTransactionPerformed == true)
                        {
                            restartAfterCancel = true;
                            break;
                        }

                        if (TcpConnector.success == false && timeout == false)
                        {
                            comPort.closePort();
                            comPort = null;

                            return ResponseCodes.POS_SOCKET_UNREACHABLE;
                        }

                        progress.Reset();

                        if (timeout)
                        {
                            comPort.closePort();
                            comPort = null;

                            return ResponseCodes.FUNCTION_TIMEOUT;
                        }

                        char[] readValue = (char[])TcpConnector.readResult;
                        POS2ECRMessageV3 fromPoS = POS2ECRMessageV3.create(readValue);

                        if (EcrPort.EnableRealtimeRawdataDebug)
                        {
                            Int32 i = 0;
                            Byte[] helparray = new Byte[readValue.Length];
                            foreach (char item in readValue)
                            {
                                try
                                {
                                    // A character above 255 leaves a 0 in its slot, as in the
                                    // serial trace.
                                    helparray[i++] = Convert.ToByte(item);
                                }
                                catch (OverflowException)
                                {
                                    continue;
                                }
                            }
                            EcrConnectorRawdataEvent(EcrPort.DataDirection.POS2ECR, helparray);
                        }
                        if (!fromPoS.isValid()) //negative response - buffer protective bar missing or invalid LRC
                        {
                            // After a NAK the loop waits for the message to be sent again.
                            comPort.sendNAK();
                            if (EcrPort.EnableRealtimeRawdataDebug)
                            {
                                EcrConnectorRawdataEvent(EcrPort.DataDirection.ECR2POS, new Byte[] { Convert.ToByte(COMChars.NAK) });
                            }

                            if (TcpConnector.success == false)
                            {
                                comPort.closePort();
                                comPort = null;
                                return ResponseCodes.POS_SOCKET_UNREACHABLE;
                            }
                        }
                        else // positive response
                        {
                            // The ACK trace is raised before success is checked, so a failed send
                            // still appears in the trace.
                            comPort.sendACK();
                            if (EcrPort.EnableRealtimeRawdataDebug)
                            {
                                EcrConnectorRawdataEvent(EcrPort.DataDirection.ECR2POS, new Byte[] { Convert.ToByte(COMChars.ACK) });
                            }

                            if (TcpConnector.success == false)
                            {
                                comPort.closePort();
                                comPort = null;

                                return ResponseCodes.POS_SOCKET_UNREACHABLE;
                            }

                            if (fromPoS.isHold())
                            {
                                if (EcrConnectorMessageReceived != null)
                                {
                                    POS2ECRMessage_20V3 poS2ECR_20 = (POS2ECRMessage_20V3)fromPoS;
                                    EcrConnectorMessageReceived(poS2ECR_20.identifier, poS2ECR_20.displayMessage);
                                }
                            }
                            else if (fromPoS.isError())
                            {
                                if (EcrConnectorMessageReceived != null)
                                {
                                    POS2ECRMessage_22V3 poS2ECR_22 = (POS2ECRMessage_22V3)fromPoS;
                                    EcrConnectorMessageReceived(poS2ECR_22.identifier, poS2ECR_22.displayMessage);
                                }
                                comPort.closePort();
                                comPort = null;

                                return ResponseCodes.POS_ERROR;
                            }
                            else if (fromPoS.isHoldWithCode())
                            {
                                if (EcrConnectorExtendedMessageReceived != null)
                                {
                                    POS2ECRMessage_25V3 poS2ECR_25 = (POS2ECRMessage_25V3)fromPoS;
                                    EcrConnectorExtendedMessageReceived(poS2ECR_25.identifier, poS2ECR_25.code, poS2ECR_25.displayMessage);
                                    // As in the serial process, "54" is stored only when a handler
                                    // is subscribed.
                                    if (poS2ECR_25.code == "54")
                                    {
                                        HoldMessageCode = poS2ECR_25.code;
                                    }
                                }
                            }
                            else if (fromPoS.isErrorWithCode())
                            {
                                if (EcrConnectorExtendedMessageReceived != null)
                                {
                                    POS2ECRMessage_26V3 poS2ECR_26 = (POS2ECRMessage_26V3)fromPoS;
                                    EcrConnectorExtendedMessageReceived(poS2ECR_26.identifier, poS2ECR_26.code, poS2ECR_26.displayMessage);
                                }
                                comPort.closePort();
                                comPort = null;

                                return ResponseCodes.POS_ERROR;
                            }
                            else if (fromPoS.isAs24())
                            {
                                if (EcrConnectorAs24MessageReceived != null)
                                {
                                    POS2ECRMessage_27V3 poS2ECR_27 = (POS2ECRMessage_27V3)fromPoS;
                                    EcrConnectorAs24MessageReceived(poS2ECR_27.identifier, poS2ECR_27.track2data, poS2ECR_27.displayMessage, poS2ECR_27.bfoc);
                                    comPort.sendAs24();
                                    if (EcrPort.EnableRealtimeRawdataDebug)
                                    {
                                        // Fixed trace bytes, as in the serial process.
                                        Byte[] rawAs24ack = new Byte[] { 0x02, 0x32, 0x38, 0x30, 0x30, 0x30, 0x30, 0x30, 0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x03, 0x0E };
                                        EcrConnectorRawdataEvent(EcrPort.DataDirection.ECR2POS, rawAs24ack);
                                    }
                                }
                            }
                            else if (fromPoS.isCancel())
                            {
                                if (EcrConnectorMessageReceived != null)
                                {
                                    POS2ECRMessage_24V3 poS2ECR_24 = (POS2ECRMessage_24V3)fromPoS;
                                    EcrConnectorMessageReceived(poS2ECR_24.identifier, poS2ECR_24.displayMessage);
                                }
                                // This branch returns TRANSACTION_CANCELED and leaves
                                // CancelTransactionFlag as it is.
                                comPort.closePort();
                                comPort = null;

                                return ResponseCodes.TRANSACTION_CANCELED;
                            }
                            else if (fromPoS.isFunctionMessage())
                            {
                                if (EcrConnectorFunctionMessageReceived != null)
                                {
                                    POS2ECRMessage_32V3 poS2ECR_32 = (POS2ECRMessage_32V3)fromPoS;
                                    EcrConnectorFunctionMessageReceived(poS2ECR_32.identifier, poS2ECR_32.code, poS2ECR_32.displayMessage);
                                }
                                comPort.closePort();
                                comPort = null;
                                return ResponseCodes.SUCCESS;
                            }
                            else //positive response
                            {
                                poS2ECR_10 = (POS2ECRMessage_10V3)fromPoS;
                                poS2ECR_10.updateTransactionParams(ref tp);
                                // Items are gathered as in the serial process: type 30 to 34 as
                                // totals, 1 to 29 as transactions.
                                if ("1".Equals(poS2ECR_10.moreMessagesFlag))
                                {
                                    if ((Convert.ToInt16(poS2ECR_10.transactionType) >= 30) && (Convert.ToInt16(poS2ECR_10.transactionType) < 35))
                                    {
                                        tp.addTotalItem(poS2ECR_10.getCurrentTotal());
                                    }
                                    else if ((Convert.ToInt16(poS2ECR_10.transactionType) > 0) && (Convert.ToInt16(poS2ECR_10.transactionType) < 30))
                                    {
                                        tp.addTransItem(poS2ECR_10.getCurrentTrans());
                                    }
                                    terminalResponseCount++;
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // Restart after a cancel: the next pass writes the cancel frame.
                    if (restartAfterCancel)
                    {
                        continue;
                    }

                    // Adds the final item of a multi-message result, as in the serial process.
                    if ("0".Equals(poS2ECR_10.moreMessagesFlag) && terminalResponseCount > 1)
                    {
                        if ((Convert.ToInt16(poS2ECR_10.transactionType) >= 30) && (Convert.ToInt16(poS2ECR_10.transactionType) < 35))
                        {
                            tp.addTotalItem(poS2ECR_10.getCurrentTotal());
                        }
                        else if ((Convert.ToInt16(poS2ECR_10.transactionType) > 0) && (Convert.ToInt16(poS2ECR_10.transactionType) < 30))
                        {
                            tp.addTransItem(poS2ECR_10.getCurrentTrans());
                        }
                    }
                    comPort.closePort();
                    comPort = null;

                    return ResponseCodes.SUCCESS;
                }

                // Reached when the pass got no ACK: a NAK, another character, a null result, or a
                // timeout flag set while success stayed true. Example: three NAK replies in a row
                // end the run on the third.
                NoAckCounter++;
                if (NoAckCounter == 3)
                {
                    comPort.closePort();
                    comPort = null;

                    return ResponseCodes.NO_ACK_OR_NACK;
                }
            }
        }
        //---------------------------------------------------------------------------------------------

    }
}
