/*
 * Win32 serial-port interop for the printing code: kernel32 constants, sequential structs
 * mirroring DCB, COMMTIMEOUTS, COMSTAT and OVERLAPPED, a port-number/baud holder, and P/Invoke
 * declarations. The declarations support the usual Win32 order: CreateFile opens the device,
 * GetCommState/SetCommState, SetupComm and SetCommTimeouts configure it,
 * ReadFile/WriteFile/WaitCommEvent run with an OVERLAPPED record, GetOverlappedResult completes
 * pending work, and CloseHandle releases it. Nothing here stores a handle or other shared state;
 * every call takes the handle explicitly.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml;

namespace ESIR_API.Print
{
  public class Serials
  {
    #region
    /// <summary>
    /// GetLastError gives this after an overlapped ReadFile, WriteFile or WaitCommEvent returns
    /// false while the operation is still running; GetOverlappedResult then finishes it.
    /// </summary>
    public const int    ERROR_IO_PENDING = 997;
    public const UInt32 EV_ERR           = 0x00000080;
    public const UInt32 EV_RXCHAR        = 0x00000001;
    public const UInt32 EV_RXFLAG        = 0x00000002;
    /// <summary>
    /// Only a handle opened with this flag in CreateFile runs the OVERLAPPED calls asynchronously.
    /// </summary>
    public const UInt32 FILE_FLAG_OVERLAPPED = 0x40000000;
    /// <summary>
    /// Combine with GENERIC_WRITE for read-write access: 0x80000000 | 0x40000000 = 0xC0000000,
    /// which is too large for int, hence UInt32.
    /// </summary>
    public const UInt32 GENERIC_READ     = 0x80000000;
    public const UInt32 GENERIC_WRITE    = 0x40000000;
    /// <summary>
    /// CreateFile returns an IntPtr, so compare its result with new IntPtr(INVALID_HANDLE_VALUE) to
    /// detect failure.
    /// </summary>
    public const int    INVALID_HANDLE_VALUE = -1;
    public const UInt32 OPEN_EXISTING    = 3 ;
    public const UInt32 PURGE_RXABORT    = 0x0002;
    /// <summary>
    /// PURGE_RXALL is PURGE_RXABORT | PURGE_RXCLEAR: 0x0002 | 0x0008 = 0x000A, aborting pending
    /// reads and emptying the input buffer.
    /// </summary>
    public const UInt32 PURGE_RXALL      = 0x000a;
    public const UInt32 PURGE_RXCLEAR    = 0x0008;

    /// <summary>
    /// Sequential layout keeps field order and types matching the native struct, so reordering or
    /// retyping fields breaks marshalling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct COMMTIMEOUTS 
    {
      public UInt32 ReadIntervalTimeout;
      public UInt32 ReadTotalTimeoutMultiplier;
      public UInt32 ReadTotalTimeoutConstant; 
      public UInt32 WriteTotalTimeoutMultiplier;
      public UInt32 WriteTotalTimeoutConstant;
    }
   
    [StructLayout(LayoutKind.Sequential)]
    public struct COMSTAT 
    {
      /// <summary>
      /// Packed flag bits; individual flags are read and set with bit masks.
      /// </summary>
      public UInt32 fBitFields; // See Comstat Structure
      public UInt32 cbInQue;
      public UInt32 cbOutQue;
    }

    [StructLayout(LayoutKind.Sequential)] 
    public struct DCB 
    {
      /// <summary>
      /// Win32 requires this to hold the struct size, e.g. Marshal.SizeOf(typeof(DCB)), before
      /// SetCommState.
      /// </summary>
      public UInt32 DCBlength;
      public UInt32 BaudRate;
      public UInt32 fBitFields; // See DCB Structure
      public UInt16 wReserved;
      public UInt16 XonLim;
      public UInt16 XoffLim;
      public Byte   ByteSize;
      public Byte   Parity;
      public Byte   StopBits;
      public Byte   XonChar;
      public Byte   XoffChar;
      public Byte   ErrorChar;
      public Byte   EofChar;
      public Byte   EvtChar;
      public UInt16 wReserved1;
    }

    /// <summary>
    /// hEvent is the event signalled on completion; the IntPtr fields let the size follow 32- or
    /// 64-bit processes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct OVERLAPPED 
    {
      public IntPtr Internal;
      public IntPtr InternalHigh;
      public UInt32 Offset;
      public UInt32 OffsetHigh;
      public IntPtr hEvent;
    }
    #endregion

    /// <summary>
    /// Holds only a port number and baud rate; nothing in it opens the device.
    /// </summary>
    public class Port
    {
      private UInt32 portNumber;
      private UInt32 baudRate;

      public Port(UInt32 portNumber,UInt32 baudRate)
      {
        this.portNumber = portNumber;
        this.baudRate   = baudRate;
      }
      /// <summary>
      /// A missing "baud" or "port" attribute throws NullReferenceException; text such as "-1" or
      /// "abc" makes UInt32.Parse throw.
      /// </summary>
      public Port(XmlNode port)
      {
        this.baudRate   = UInt32.Parse(port.Attributes["baud"].Value);
        this.portNumber =  UInt32.Parse(port.Attributes["port"].Value);
      }

      public UInt32 PortNumber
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

      public UInt32 BaudRate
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
    }

    #region Import Functions
    /// <summary>
    /// Cancels I/O that the calling thread has pending on the handle.
    /// </summary>
    [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
    public static extern bool CancelIo(IntPtr hFile);
    
    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool CloseHandle(
      IntPtr hObject
      );
    
    /// <summary>
    /// Communication devices are opened with OPEN_EXISTING and share mode 0; names above COM9 need
    /// the \\.\ prefix.
    /// </summary>
    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern IntPtr CreateFile(
      String lpFileName, 
      UInt32 dwDesiredAccess, 
      UInt32 dwShareMode,
      IntPtr lpSecurityAttributes, /* hInheritHandle where the value is .TRUE = child will inherit */
      UInt32 dwCreationDisposition, 
      UInt32 dwFlagsAndAttributes, 
      IntPtr hTemplateFile
      );

    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool GetCommState(
      IntPtr hFile, 
      ref DCB lpDCB 
      );
 
    /// <summary>
    /// With bWait true this blocks until the operation ends and then stores the transferred byte
    /// count.
    /// </summary>
    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool GetOverlappedResult(
      IntPtr      hFile,
      ref OVERLAPPED  lpOverlapped,
      ref UInt32      lpNumberOfBytesTransferred,
                       bool        bWait
      );

    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool PurgeComm( 
      IntPtr hFile,
      uint dwFlags
      );

    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool ReadFile(
      IntPtr      hFile,
      [Out] byte[]    lpBuffer,
      uint        nNumberOfBytesToRead,
      ref uint        lpNumberOfBytesRead,
      ref OVERLAPPED  lpOverlapped
      );

    /// <summary>
    /// The mask chooses which events WaitCommEvent reports, e.g. EV_RXCHAR | EV_ERR = 0x81.
    /// </summary>
    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool SetCommMask(
      IntPtr  hFile, 
      UInt32  dwEvtMask
      );

    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool SetCommState(
      IntPtr hFile, 
      ref DCB lpDCB 
      );

    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool SetCommTimeouts(
      IntPtr            hFile,
      ref COMMTIMEOUTS  lpCommTimeouts 
      );
    /// <summary>
    /// Requests driver input and output queue sizes in bytes.
    /// </summary>
    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool SetupComm(
      IntPtr  hFile, 
      UInt32  dwInQueue, 
      UInt32  dwOutQueue 
      );

    /// <summary>
    /// On completion lpEvtMask holds the events that occurred, drawn from the mask set by
    /// SetCommMask.
    /// </summary>
    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool WaitCommEvent(
      IntPtr          hFile,
      ref UInt32          lpEvtMask,
      ref OVERLAPPED      lpOverlapped
      );
    
    [DllImport("Kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern bool WriteFile(
      IntPtr      hFile,
      byte[]      lpBuffer,
      UInt32      nNumberOfBytesToWrite,
      ref UInt32      lpNumberOfBytesWritten,
      ref OVERLAPPED  lpOverlapped
      );
    #endregion

  }
}
