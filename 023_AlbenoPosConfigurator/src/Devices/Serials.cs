/*
 * Declares Win32 serial-port bindings: the Kernel32 imports for overlapped serial I/O, the
 * constants passed to them, the structs they marshal by reference, and a small Port record that
 * pairs a port number with a baud rate. Under the Win32 model these imports follow, a handle comes
 * from CreateFile with the overlapped flag and is configured through GetCommState, SetCommState,
 * SetupComm, SetCommTimeouts and SetCommMask. ReadFile, WriteFile and WaitCommEvent then run
 * against an OVERLAPPED, and a queued call is finished with GetOverlappedResult. Buffers and
 * OVERLAPPED values handed to queued calls are meant to go through Pin.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;

namespace Albeno.Pos.Configurator.Devices {
    class Serials {
        /// <summary>
        /// Last-error value when an overlapped ReadFile, WriteFile or WaitCommEvent returns false
        /// because the request was queued rather than failed; the outcome then comes from
        /// GetOverlappedResult.
        /// </summary>
        public const int ERROR_IO_PENDING = 997;
        /// <summary>
        /// Single-bit event flags for SetCommMask and for the mask that WaitCommEvent fills in, so
        /// they combine with bitwise OR.
        /// </summary>
        public const UInt32 EV_ERR = 128;
        public const UInt32 EV_RXCHAR = 1;
        public const UInt32 EV_RXFLAG = 2;
        public const UInt32 FILE_FLAG_OVERLAPPED = 1073741824;
        /// <summary>
        /// GENERIC_WRITE has the same value as FILE_FLAG_OVERLAPPED but belongs in CreateFile's
        /// access argument, while the flag belongs in its flags argument, so the two must not be
        /// swapped.
        /// </summary>
        public const UInt32 GENERIC_READ = 2147483648;
        public const UInt32 GENERIC_WRITE = 1073741824;
        /// <summary>
        /// CreateFile reports failure with this value rather than with zero, so a returned handle
        /// is checked against -1.
        /// </summary>
        public const Int32 INVALID_HANDLE_VALUE = -1;
        public const UInt32 OPEN_EXISTING = 3;
        /// <summary>
        /// A zero share mode asks for exclusive access, so CreateFile fails while another handle
        /// has the port open.
        /// </summary>
        public const UInt32 NO_SHARE = 0;
        /// <summary>
        /// DCB.Parity and DCB.StopBits values, both zero.
        /// </summary>
        public const Byte NOPARITY = 0;
        public const Byte ONESTOPBIT = 0;


        /// <summary>
        /// A pending read or write ends after its call has returned, and the kernel then writes into its
        /// buffer and OVERLAPPED, so a driver pins them for its life and they stay where the call found them.
        /// </summary>
        public static void Pin(params object[] targets)
        {
            // A pinned GCHandle can be allocated only for objects with a blittable layout, such as
            // a byte array; other objects make GCHandle.Alloc throw ArgumentException.
            foreach (object target in targets) GCHandle.Alloc(target, GCHandleType.Pinned);
        }

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CancelIo(IntPtr hFile);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool GetCommState(IntPtr hFile, ref DCB lpDCB);

        /// <summary>
        /// With bWait true this blocks until the queued request ends; the OVERLAPPED must be the
        /// same one given to the call that reported ERROR_IO_PENDING.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool GetOverlappedResult(IntPtr hFile, ref OVERLAPPED lpOverlapped, ref uint lpNumberOfBytesTransferred, bool bWait);

        /// <summary>
        /// The marshaller pins lpBuffer only for the duration of this call, so a read left pending
        /// relies on the array being pinned separately until it completes.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool ReadFile(IntPtr hFile, [Out] byte[] lpBuffer, uint nNumberOfBytesToRead, ref uint lpNumberOfBytesRead, ref OVERLAPPED lpOverlapped);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetCommMask(IntPtr hFile, uint dwEvtMask);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetCommState(IntPtr hFile, ref DCB lpDCB);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetCommTimeouts(IntPtr hFile, ref COMMTIMEOUTS lpCommTimeouts);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool SetupComm(IntPtr hFile, uint dwInQueue, uint dwOutQueue);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool WaitCommEvent(IntPtr hFile, ref uint lpEvtMask, ref OVERLAPPED lpOverlapped);

        [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, ref uint lpNumberOfBytesWritten, ref OVERLAPPED lpOverlapped);

        /// <summary>
        /// Marshalled by reference with C#'s default sequential layout, so field order and sizes
        /// must match the native DCB; fBitFields packs the native one-bit flags into a single word.
        /// </summary>
        public struct DCB {
            public uint DCBlength;
            public uint BaudRate;
            public uint fBitFields;
            public ushort wReserved;
            public ushort XonLim;
            public ushort XoffLim;
            public byte ByteSize;
            public byte Parity;
            public byte StopBits;
            public byte XonChar;
            public byte XoffChar;
            public byte ErrorChar;
            public byte EofChar;
            public byte EvtChar;
            public ushort wReserved1;
        }

        /// <summary>
        /// The kernel writes Internal and InternalHigh while the request runs; the offset fields
        /// have no meaning for a serial port, and hEvent, when set, is signalled on completion.
        /// </summary>
        public struct OVERLAPPED {
            public IntPtr Internal;
            public IntPtr InternalHigh;
            public uint Offset;
            public uint OffsetHigh;
            public IntPtr hEvent;
        }

        public struct COMSTAT {
            public uint fBitFields;
            public uint cbInQue;
            public uint cbOutQue;
        }

        /// <summary>
        /// Timeouts are in milliseconds, and a read's total limit is the multiplier times the
        /// requested byte count plus the constant: for example, 10 ms per byte and 500 ms constant
        /// give 1140 ms for a 64-byte read.
        /// </summary>
        public struct COMMTIMEOUTS {
            public uint ReadIntervalTimeout;
            public uint ReadTotalTimeoutMultiplier;
            public uint ReadTotalTimeoutConstant;
            public uint WriteTotalTimeoutMultiplier;
            public uint WriteTotalTimeoutConstant;
        }

        public class Port {
            public uint Baud;
            public uint Ptr;

            public Port(uint ptr, uint baud) {
                this.Baud = baud;
                this.Ptr = ptr;
            }

            public Port(XmlNode port) {
                // Both attributes must be present and hold unsigned integers; for example,
                // port="3" baud="9600" gives Ptr 3 and Baud 9600. A missing attribute makes the
                // indexer return null, so reading .Value throws, and text that is not a number
                // makes uint.Parse throw.
                this.Baud = uint.Parse(port.Attributes["baud"].Value);
                this.Ptr = uint.Parse(port.Attributes["port"].Value);
            }

        }

    }
}
