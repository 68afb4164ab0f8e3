/*
 * Declares the Win32 serial-port functions, constants and structs used for overlapped COM I/O,
 * plus a Port class holding a port number and baud rate. C# lays these structs out in declaration
 * order, matching the native types they are passed by ref as.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Xml;

namespace Albeno.Pos.Devices
{
    internal class Serials
    {
		public class Port
		{
			private uint portNumber;

			private uint baudRate;

			public uint BaudRate
			{
				get
				{
					return this.baudRate;
				}
				set
				{
					this.baudRate = value;
				}
			}

			public uint PortNumber
			{
				get
				{
					return this.portNumber;
				}
				set
				{
					this.portNumber = value;
				}
			}

			public Port(uint portNumber, uint baudRate)
			{
				this.portNumber = portNumber;
				this.baudRate = baudRate;
			}

			/// <summary>
			/// Reads the "baud" and "port" attributes of the node. If an attribute is missing or is
			/// not an unsigned number, construction throws.
			/// </summary>
			public Port(XmlNode port)
			{
				this.baudRate = uint.Parse(port.Attributes["baud"].Value);
				this.portNumber = uint.Parse(port.Attributes["port"].Value);
			}
		}

		/// <summary>
		/// Last-error code meaning an overlapped operation is still in progress.
		/// </summary>
		public const int ERROR_IO_PENDING = 997;

		public const uint EV_ERR = 128u;

		public const uint EV_RXCHAR = 1u;

		public const uint EV_RXFLAG = 2u;

		/// <summary>
		/// FILE_FLAG_OVERLAPPED has the same bit value as GENERIC_WRITE, but the two go into
		/// different CreateFile arguments.
		/// </summary>
		public const uint FILE_FLAG_OVERLAPPED = 1073741824u;

		public const uint GENERIC_READ = 2147483648u;

		public const uint GENERIC_WRITE = 1073741824u;

		/// <summary>
		/// On failure, CreateFile returns this value rather than a null handle.
		/// </summary>
		public const int INVALID_HANDLE_VALUE = -1;

		public const uint NO_SHARE = 0u;

		public const uint OPEN_EXISTING = 3u;

		public const uint PURGE_RXABORT = 2u;

		/// <summary>
		/// PURGE_RXALL is PURGE_RXABORT (2) plus PURGE_RXCLEAR (8).
		/// </summary>
		public const uint PURGE_RXALL = 10u;

		public const uint PURGE_RXCLEAR = 8u;

		/// <summary>
		/// A pending read or write ends after its call has returned, and the kernel then writes into its
		/// buffer and OVERLAPPED, so a driver pins them for its life and they stay where the call found them.
		/// </summary>
		public static void Pin(params object[] targets)
		{
			// Each target must be blittable, like the byte and OVERLAPPED arrays, or Alloc throws.
			// The handles are not kept, so the pins last for the rest of the process.
			foreach (object target in targets) GCHandle.Alloc(target, GCHandleType.Pinned);
		}

		/// <summary>
		/// Unlike the other imports, CancelIo lacks SetLastError, so Marshal.GetLastWin32Error
		/// after it does not reflect this call.
		/// </summary>
		[DllImport("Kernel32.dll", CharSet=CharSet.Auto)]
		public static extern bool CancelIo(IntPtr hFile);

		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool CloseHandle(IntPtr hObject);

		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern IntPtr CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool GetCommState(IntPtr hFile, ref Serials.DCB lpDCB);

		/// <summary>
		/// When bWait is true, this call blocks until the operation has completed.
		/// </summary>
		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool GetOverlappedResult(IntPtr hFile, ref Serials.OVERLAPPED lpOverlapped, ref uint lpNumberOfBytesTransferred, bool bWait);

		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool PurgeComm(IntPtr hFile, uint dwFlags);

		/// <summary>
		/// On an overlapped handle, this can return false with ERROR_IO_PENDING, and the byte count
		/// then comes from GetOverlappedResult.
		/// </summary>
		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool ReadFile(IntPtr hFile, [Out] byte[] lpBuffer, uint nNumberOfBytesToRead, ref uint lpNumberOfBytesRead, ref Serials.OVERLAPPED lpOverlapped);

		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool SetCommMask(IntPtr hFile, uint dwEvtMask);

		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool SetCommState(IntPtr hFile, ref Serials.DCB lpDCB);

		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool SetCommTimeouts(IntPtr hFile, ref Serials.COMMTIMEOUTS lpCommTimeouts);

		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool SetupComm(IntPtr hFile, uint dwInQueue, uint dwOutQueue);

		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool WaitCommEvent(IntPtr hFile, ref uint lpEvtMask, ref Serials.OVERLAPPED lpOverlapped);

		[DllImport("Kernel32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		public static extern bool WriteFile(IntPtr hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite, ref uint lpNumberOfBytesWritten, ref Serials.OVERLAPPED lpOverlapped);

		public Serials()
		{
		}

		public struct COMMTIMEOUTS
		{
			public uint ReadIntervalTimeout;

			public uint ReadTotalTimeoutMultiplier;

			public uint ReadTotalTimeoutConstant;

			public uint WriteTotalTimeoutMultiplier;

			public uint WriteTotalTimeoutConstant;
		}

		public struct COMSTAT
		{
			public uint fBitFields;

			public uint cbInQue;

			public uint cbOutQue;
		}

		/// <summary>
		/// The 32-bit fBitFields packs the native one-bit and two-bit flags, and DCBlength must
		/// hold the struct size before GetCommState is called.
		/// </summary>
		public struct DCB
		{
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
		/// The system fills Internal and InternalHigh. hEvent is signalled when the operation
		/// completes, and serial ports ignore the Offset fields.
		/// </summary>
		public struct OVERLAPPED
		{
			public IntPtr Internal;

			public IntPtr InternalHigh;

			public uint Offset;

			public uint OffsetHigh;

			public IntPtr hEvent;
		}
    }
}
