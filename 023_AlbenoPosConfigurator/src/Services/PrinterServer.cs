/*
 * Builds fixed-size binary messages and exchanges each one with a printer server over a
 * short-lived TCP connection. TaskV3Item lays out a 24-byte frame that starts with MessageStart
 * and ends with MessageEnd, writing its multi-byte fields with WriteInteger and WritetLong. It
 * then hands the frame to Task, which connects, sends, reads a 20-byte reply and closes the
 * socket. Both the public and private paths turn every exception into a false result.
 */
using System;
using System.Text;
using System.IO;
using System.Net.Sockets;
using System.Net;

namespace Albeno.Pos.Configurator.Services
{
	public class PrinterServer
	{
		public const byte MessageEnd = 7;
		public const byte MessageStart = 2;

		public const byte MessageTask = 3;
		public const byte MessagePrinter = 0;

		public const byte MessageV3Header = 4;
		public const byte MessageV3Item = 5;

		/// <summary>
		/// Returns true only when one Receive yields all 20 bytes and the reply has MessageStart at
		/// index 0, MessageTask at 1, the value 1 at index 2 and MessageEnd at index 19. A shorter
		/// read gives false.
		/// </summary>
		private static bool Task(string ip, byte[] buffer, int port)
		{
			try
			{
				byte[] receive = new byte[20];

				bool result = false;

				Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 5000);
				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 5000);

				IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(ip), port);
				socket.Connect(endPoint);

				socket.Send(buffer, 0, buffer.Length, SocketFlags.None);

				if (20 == socket.Receive(receive, 0, 20, SocketFlags.None))
				{
					result = receive[0] == MessageStart && receive[1] == MessageTask &&
						receive[receive.Length - 1] == MessageEnd && receive[2] == 1;
				}

				// Close		
				try
				{
					socket.Shutdown(SocketShutdown.Both);
				}
				catch
				{ }
				socket.Close();

				return result;
			}
			catch
			{ }

			return false;
		}

		public static bool TaskV3Item(string ip, int port)
		{
			try
			{
				// Layout is byte 0 start, 1 message type, 2 selector, three four-byte integers at
				// 3-6, 7-10 and 11-14, an eight-byte value at 15-22 and the end byte at 23, so 24
				// bytes in all.
				var messageLength = 24;

				byte[] buffer = new byte[messageLength];

				buffer[0] = MessageStart;

				buffer[1] = MessageV3Item;

				buffer[2] = 0; // select printer

				WriteInteger(buffer, 3, 0); // printer id

				WriteInteger(buffer, 7, 0); // x

				WriteInteger(buffer, 11, 0); // y

				WritetLong(buffer, 15, 0); // key

				buffer[23] = MessageEnd;

				return Task(ip, buffer, port);
			}
			catch { }

			return false;
		}

		private static byte[] GetBytes(string text)
		{
			byte[] bytes = new byte[text.Length * sizeof(char)];
			System.Buffer.BlockCopy(text.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}

		/// <summary>
		/// Reverses the BitConverter bytes, so on a little-endian machine the value is written most
		/// significant byte first: 1 becomes 00 00 00 01. Returns the number of bytes written so
		/// callers could advance an offset.
		/// </summary>
		private static int WriteInteger(byte[] buffer, int offset, int value)
		{
			byte[] bytes = System.BitConverter.GetBytes(value);

			buffer[offset + 0] = bytes[3];
			buffer[offset + 1] = bytes[2];
			buffer[offset + 2] = bytes[1];
			buffer[offset + 3] = bytes[0];

			return 4;
		}

		private static int WritetLong(byte[] buffer, int offset, long value)
		{
			byte[] bytes = System.BitConverter.GetBytes(value);

			buffer[offset + 0] = bytes[7];
			buffer[offset + 1] = bytes[6];
			buffer[offset + 2] = bytes[5];
			buffer[offset + 3] = bytes[4];
			buffer[offset + 4] = bytes[3];
			buffer[offset + 5] = bytes[2];
			buffer[offset + 6] = bytes[1];
			buffer[offset + 7] = bytes[0];

			return 8;
		}
	}
}
