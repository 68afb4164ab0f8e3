using System;
using System.Net;
using System.Net.Sockets;

namespace Albeno.Pos.Hosts
{
    /// <summary>
    /// Print jobs sent to the print service (Winservice ip:port) in the frame the setup tool's
    /// PrinterServer uses: start byte, message type, big-endian values, end byte. True when the
    /// service confirms the task.
    /// </summary>
    internal class PrinterServer
    {
        public const byte MessageEnd = 7;
        public const byte MessageStart = 2;

        public const byte MessageTask = 3;
        public const byte MessagePrinter = 0;

        public const byte MessageV3Header = 4;

        /// <summary>
        /// A document printed from its values (draft, organisational unit, partner, POS number, ...)
        /// for the user. Layout: start, task, printer, count, count longs, user, end.
        /// </summary>
        public static bool TaskPrinter(string ip, long[] parameters, int user, int port)
        {
            byte[] buffer = new byte[1 + 1 + 1 + 1 + 8 * parameters.Length + 4 + 1];
            buffer[0] = MessageStart;
            buffer[1] = MessageTask;
            buffer[2] = MessagePrinter;
            buffer[3] = (byte)parameters.Length;
            for (int i = 0; i < parameters.Length; i++)
                WriteLong(buffer, 4 + 8 * i, parameters[i]);
            WriteInteger(buffer, 4 + 8 * parameters.Length, user);
            buffer[buffer.Length - 1] = MessageEnd;
            return Task(ip, buffer, port);
        }

        /// <summary>
        /// The receipt (or document) header kept under key, printed for the user. Layout: start,
        /// header, key (8), user (4), end.
        /// </summary>
        public static bool TaskV3Header(string ip, long key, int user, int port)
        {
            byte[] buffer = new byte[1 + 1 + 8 + 4 + 1];
            buffer[0] = MessageStart;
            buffer[1] = MessageV3Header;
            WriteLong(buffer, 2, key);
            WriteInteger(buffer, 10, user);
            buffer[14] = MessageEnd;
            return Task(ip, buffer, port);
        }

        /// <summary>
        /// Succeeds only on a 20-byte reply framed by the start and end bytes, of task type, with
        /// byte 2 equal to 1. Any exception gives false.
        /// </summary>
        private static bool Task(string ip, byte[] buffer, int port)
        {
            try
            {
                byte[] receive = new byte[20];
                bool result = false;
                using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, 5000);
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 5000);
                    socket.Connect(new IPEndPoint(IPAddress.Parse(ip), port));
                    socket.Send(buffer, 0, buffer.Length, SocketFlags.None);
                    int read = 0, n;
                    while (read < 20 && (n = socket.Receive(receive, read, 20 - read, SocketFlags.None)) > 0)
                        read += n;
                    if (read == 20)
                        result = receive[0] == MessageStart && receive[1] == MessageTask && receive[19] == MessageEnd && receive[2] == 1;
                }
                return result;
            }
            catch
            { }
            return false;
        }

        private static void WriteInteger(byte[] buffer, int offset, int value)
        {
            for (int i = 0; i < 4; i++)
                buffer[offset + i] = (byte)(value >> (24 - 8 * i));
        }

        private static void WriteLong(byte[] buffer, int offset, long value)
        {
            for (int i = 0; i < 8; i++)
                buffer[offset + i] = (byte)(value >> (56 - 8 * i));
        }
    }
}
