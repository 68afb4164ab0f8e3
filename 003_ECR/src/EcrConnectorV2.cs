/*
 * Runs one SPDH V2 transaction over a serial port. Each DoTransaction overload checks that the
 * configuration was read from file, that the product key computed from the hardware matches one of
 * two configured keys, and that the input is valid. It then builds a CommunicationPortV2 with
 * default, partial or full port settings and hands it to process. process sends the 00 request,
 * resending it until the terminal answers ACK, then reads replies until a final result. The
 * outcome of each port call is read afterwards from the static CommunicationPortV2.success and
 * readResult fields and from the static timeout flag here.
 */
using System;
using System.Threading;
using System.IO.Ports;

namespace ECR
{
	/// <summary>SPDH V2 implementation</summary>
	class EcrConnectorV2
	{
		/// <summary>
		/// Static, so shared by all instances; each DoTransaction replaces it with a newly built
		/// port.
		/// </summary>
		internal static CommunicationPortV2 comPort = null;
		/// <summary>
		/// process creates it unsignalled at its start and resets it after each wait on the port.
		/// </summary>
		internal static AutoResetEvent progress;
		/// <summary>
		/// Cleared at the start of process and checked after each wait, to tell a timeout apart
		/// from other failures.
		/// </summary>
		internal static bool timeout;

		public delegate void EcrConnectorMessageHandler(String messageIdentifier, String message);
		/// <summary>
		/// Raised with the identifier and display text of hold (20) and error (22) messages; it is
		/// invoked only when a handler is attached.
		/// </summary>
		public event EcrConnectorMessageHandler EcrConnectorMessageReceived;

		///<summary>
		/// This method is used on POS side.
		/// port parameters set to: 9600 Baud; 8 Data Bits; None Parity; One Stop Bits; XOn-Xoff Disabled
		///</summary>
		internal int DoTransaction(ref TransParams tp)
		{
			// The checks run in a fixed order, so a missing configuration file is reported before
			// a key mismatch or bad input, and no port is built unless all three pass.
			if (!Configuration.isReadFRomFile)
			{
				return ResponseCodes.CFG_FILE_MISSING; 
			}

      
			// The hardware-derived key is accepted if it equals either prodKeyE or prodKeyW;
			// INVALID_PRODUCT_KEY is returned only when it differs from both.
			if (!Configuration.prodKeyE.Equals(hwid.calculateProdKey()))
			{
				if (!Configuration.prodKeyW.Equals(hwid.calculateProdKey()))
				{
					return ResponseCodes.INVALID_PRODUCT_KEY;
				}
			}

			if (!ECR2POSMessage_00.isValid(tp))
			{
				return ResponseCodes.INVALID_INPUT;
			}

			//Opens communication port
			try
			{
				// Uses the port's default settings; the other two overloads pass a name and baud
				// rate, or every serial parameter.
				comPort = new CommunicationPortV2();
			}
			catch (Exception)
			{
				// comPort may still be null when the constructor throws.
				if (comPort != null) comPort.Dispose();
				comPort = null;
				return ResponseCodes.COM_UNAVAILABLE;
			}

			return process(ref tp, comPort);

		}

		/// <summary>
		/// Same checks as the first overload, but the port is built from the given name and baud
		/// rate.
		/// </summary>
		internal int DoTransaction(ref TransParams tp, String portName, int baudRate)
		{

			if (!Configuration.isReadFRomFile)
			{
				return ResponseCodes.CFG_FILE_MISSING; 
			}

			if (!Configuration.prodKeyE.Equals(hwid.calculateProdKey()))
			{
				if (!Configuration.prodKeyW.Equals(hwid.calculateProdKey()))
				{
					return ResponseCodes.INVALID_PRODUCT_KEY;
				}
			}

			if (!ECR2POSMessage_00.isValid(tp))
			{
				return ResponseCodes.INVALID_INPUT;
			}

			//Otvori serijski port
			try
			{
				comPort = new CommunicationPortV2(portName, baudRate);
			}
			catch (Exception)
			{
				if (comPort != null) comPort.Dispose();
				comPort = null;
				return ResponseCodes.COM_UNAVAILABLE;
			}

			return process(ref tp, comPort);
		}

		/// <summary>
		/// Same checks again, with data bits, parity and stop bits also given.
		/// </summary>
		internal int DoTransaction(ref TransParams tp, String portName, int baudRate, int dataBits, Parity parity, StopBits stopBits)
		{
			if (!Configuration.isReadFRomFile)
			{
				return ResponseCodes.CFG_FILE_MISSING; 
			}

			if (!Configuration.prodKeyE.Equals(hwid.calculateProdKey()))
			{
				if (!Configuration.prodKeyW.Equals(hwid.calculateProdKey()))
				{
					return ResponseCodes.INVALID_PRODUCT_KEY;
				}
			}

			if (!ECR2POSMessage_00.isValid(tp))
			{
				return ResponseCodes.INVALID_INPUT;
			}

			//Otvori serijski port
			try
			{
				comPort = new CommunicationPortV2(portName, baudRate, dataBits, parity, stopBits);
			}
			catch (Exception)
			{
				if (comPort != null) comPort.Dispose();
				comPort = null;
				return ResponseCodes.COM_UNAVAILABLE;
			}

			return process(ref tp, comPort);
		}
		 
		internal int process(ref TransParams tp, CommunicationPortV2 comPort)
		{
			int tryCounter = 0;
			char ackChar;
			// A fresh, unsignalled event per transaction, so a signal left over from an earlier
			// call cannot carry over.
			progress = new AutoResetEvent(false);
			timeout = false;

			// The request is built once, and the same frame is resent on every retry.
			ECR2POSMessage_00 ecr2posMessage = ECR2POSMessage_00.create(tp);

			//try to open port
			int port = comPort.openPort();
			if (port != ResponseCodes.SUCCESS)
			{
				comPort.closePort();
				comPort.Dispose();
				comPort = null;
				return ResponseCodes.COM_UNAVAILABLE;
			}
			

			while (true)
			{
				//Sends data
				comPort.writeMessage(ecr2posMessage);
				// Write failures come back through the static success flag, not as an exception.
				if (CommunicationPortV2.success == false)
				{
					comPort.closePort();
					comPort = null;
					return ResponseCodes.COM_UNAVAILABLE;
				}

				//Waits for ACK or NAK
				comPort.waitForAck();
				// After waitForAck, success false with timeout set means no reply in time
				// (FUNCTION_TIMEOUT); success false without timeout means a port error
				// (COM_UNAVAILABLE).
				if (CommunicationPortV2.success == false && !timeout)
				{
					comPort.closePort();
					comPort = null;
					return ResponseCodes.COM_UNAVAILABLE;
				}
				else if (CommunicationPortV2.success == false && timeout)
				{
					comPort.closePort();
					comPort.Dispose();
					comPort = null;
					return ResponseCodes.FUNCTION_TIMEOUT;
				}

				progress.Reset();

				//Converts result data to char
				try
				{
					// readResult holds the received byte as a boxed int, which is unboxed and
					// narrowed to a char; a null result gives char 0. A failed cast ends the
					// transaction with POS_ERROR.
					ackChar = CommunicationPortV2.readResult != null ? (char)((ushort)(int)CommunicationPortV2.readResult) : (char)0;
				}
				catch (Exception)
				{
					comPort.closePort();
					comPort.Dispose();
					comPort = null;
					return ResponseCodes.POS_ERROR;
				}

				//If read succeded
				if (!timeout && CommunicationPortV2.readResult != null && COMChars.ACK.Equals(ackChar))
				{
					//gets the message
					while (true)
					{
						// Each pass of this inner loop reads one framed reply from the terminal.
						comPort.waitForMessage();

						if (CommunicationPortV2.success == false && !timeout)
						{
							comPort.closePort();
							comPort = null;
							return ResponseCodes.COM_UNAVAILABLE;
						}

						progress.Reset();

						//if read failed
						if (timeout)
						{
							//here is finish the transaction
							comPort.closePort();
							comPort = null;
							return ResponseCodes.FUNCTION_TIMEOUT;
						}

						//if message is OK
						char[] rawMessage = (char[])CommunicationPortV2.readResult;
						POS2ECRMessage m = POS2ECRMessage.create(rawMessage);
						if (!m.isValid())
						{
							// An invalid frame is answered with NAK, and the loop waits for the
							// terminal to send it again; this loop keeps no retry counter, so only
							// a read timeout or port error ends it.
							comPort.sendNAK();
							if (CommunicationPortV2.success == false)
							{
								comPort.closePort();
								comPort = null;
								return ResponseCodes.COM_UNAVAILABLE;
							}

							continue; 
						}

						// A valid frame is acknowledged before its type is examined, so hold and
						// error messages are ACKed too.
						comPort.sendACK();
						if (CommunicationPortV2.success == false)
						{
							comPort.closePort();
							comPort = null;
							return ResponseCodes.COM_UNAVAILABLE;
						}

						if (m.isHold())
						{
							// A hold message (20) carries text for the cashier and means another
							// message follows, so the loop reads again.
							if (EcrConnectorMessageReceived != null)
							{
								POS2ECRMessage_20 s = (POS2ECRMessage_20)m;
								EcrConnectorMessageReceived(s.identifier, s.displayMessage);
							}
							continue;		//another message will be given
						}
						else if (m.isError())
						{
							// An error message (22) is passed to the handler and ends the
							// transaction with POS_ERROR.
							if (EcrConnectorMessageReceived != null)
							{
								POS2ECRMessage_22 s = (POS2ECRMessage_22)m;
								EcrConnectorMessageReceived(s.identifier, s.displayMessage);
							}

							//here is finish the transaction
							comPort.closePort();
							comPort = null;
							return ResponseCodes.POS_ERROR;
						}

						//updates parameters
						POS2ECRMessage_10 msg = (POS2ECRMessage_10)m;
						// Any other valid message is treated as a 10 result message, and its data
						// is copied back into the caller's tp.
						msg.updateTransactionParams(ref tp);

						//if there is more messages
						if ("1".Equals(msg.moreMessagesFlag)) continue;     // to go to waitForMessage

						// SUCCESS is returned only once moreMessagesFlag is not "1"; until then
						// the loop keeps reading.
						comPort.closePort();
						comPort = null;
						return ResponseCodes.SUCCESS;
					}

				}

				tryCounter++;      //record error - not ACK
				// Three attempts in total; e.g. NAK, NAK, NAK gives tryCounter 1, 2 and 3, and
				// NO_ACK_OR_NACK is returned after the third send.
				if (tryCounter == 3)
				{
					//here is finish the transaction
					comPort.closePort();
					comPort = null;
					return ResponseCodes.NO_ACK_OR_NACK;      //no ACK or NAK 
				}
			}
		}

	}
}
