/*
 * Decodes a POS frame carrying error text, checks the trailing LRC and reports itself as an error
 * rather than a hold. fill uses its parameter, so storing receivedChars after it changes nothing.
 */
using System;
using System.Text;

namespace ECR
{
	internal class POS2ECRMessage_22 : POS2ECRMessage
	{
		// Fields
		public string identifier;

		public string displayMessage;

		private bool valid;
		
		private char[] receivedChars;
		
		// Methods
		public static POS2ECRMessage_22 create(char[] received)
		{

			POS2ECRMessage_22 pos2ECRMessage_ = new POS2ECRMessage_22();
			pos2ECRMessage_.fill(received);
			pos2ECRMessage_.receivedChars = received;
			
			var lrc = received[received.Length - 1];
			var checkLRC = new char[received.Length - 1];
			// From STX on: LRC.calculate cancels its first char. The port drops ETX, so it is put back.
			Array.Copy(received, 0, checkLRC, 0, received.Length - 1);
			var lrcCalc = LRC.calculate(checkLRC);
			
			pos2ECRMessage_.valid = lrc == (lrcCalc ^ COMChars.ETX);
			return pos2ECRMessage_;
		}

		private void fill(char[] received)
		{
			var charInd = 0;
			var utf8MsgBytes = new byte[received.Length];
			foreach (var singleChar in received)
			{
				try
				{
					// A char that fails conversion leaves a zero byte in its slot, because the
					// index is already advanced.
					utf8MsgBytes[charInd++] = Convert.ToByte(singleChar);
				}
				catch (OverflowException ex)
				{
				}
			}
			var posMessageBytes = Encoding.Convert(Encoding.GetEncoding(Configuration.posMessageEncoding), Encoding.UTF8, utf8MsgBytes);
			string decodedString = Encoding.UTF8.GetString(posMessageBytes);
			identifier = received[1] + "" + received[2];
			// For example, a 25-char frame yields chars 9 to 23, which drops the final LRC char.
			displayMessage = decodedString.Substring(9, received.Length - 10);
			displayMessage = displayMessage.Replace(COMChars.EOT + "", String.Empty);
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
			// Every _22 message counts as an error.
			return true;
		}
        
		/// <summary>
		/// Leaves tp unchanged.
		/// </summary>
		public void updateTransactionParams(ref TransParams tp)
		{
		}
	} // class
} // rn
