/*
 * Reads digit strings from a serial device through raw Win32 handles. Start opens a port from COM1
 * to COM8 with overlapped I/O, sets the line parameters and launches a background worker thread.
 * The worker reads one byte at a time and collects ASCII digits. On a carriage return (byte 13) it
 * raises ReadBuffer with the collected digits on a fresh thread. Stop closes the handle and aborts
 * the worker. The one-byte buffer, the overlapped structure and the event are created once per
 * instance and reused for every read, and Start refuses to open again while Started is true.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace Albeno.Pos.Devices
{
    internal class Reader
    {
        #region Content
        // Data
        private byte[] _Buffer = new byte[1];
        private uint _Read = 0;
        private ManualResetEvent _Event = new ManualResetEvent(false);
        private Serials.OVERLAPPED[] _Overlapped = new Serials.OVERLAPPED[1];
        private IntPtr _Port = IntPtr.Zero;

        // Communication
        private bool started = false;
        private Thread workerThread = null;
        #endregion

        /// <summary>
        /// Binds the overlapped structure to the instance event so GetOverlappedResult can wait on
        /// it, then hands buffer and overlapped to Serials.Pin once, before any read uses them.
        /// </summary>
        public Reader()
        {
            // Set the overlapped event
            _Overlapped[0].hEvent = _Event.Handle;
            Serials.Pin(_Buffer, _Overlapped);
        }


		/// <summary>
		/// Digits collected since the last carriage return; _Read counts how many are in use, up to
		/// 128.
		/// </summary>
		private char[] _Reader = new char[128];
		
		/// <summary>
		/// Returns null on success and an Errors value on any failure, including when the reader is
		/// already started; after a failure the handle is closed and _Port is reset to zero.
		/// </summary>
		public Errors Start(Serials.Port port)
		{
            if (Logger.Log.IsInfoEnabled)
            {
                Logger.Log.InfoFormat("Staring reader on port = {0}, baudRate = {1}",
                    port.PortNumber, port.BaudRate);
            }


			if( !Started)
			{
                Logger.Log.Debug("Establishing connection with the serial port.");
				
                // Check port number
				if (port == null || port.PortNumber < 1 || port.PortNumber > 8)
					return new Errors(Errors.Error.ERROR_CANT_OPEN_SERIAL_PORT); 

				// #FILE_FLAG_OVERLAPPED
				_Port = Serials.CreateFile("COM"+port.PortNumber.ToString(),0xC0000000,Serials.NO_SHARE,IntPtr.Zero,Serials.OPEN_EXISTING,Serials.FILE_FLAG_OVERLAPPED,IntPtr.Zero);
				// -1 is the Win32 invalid handle value, returned when the port cannot be opened.
				if (_Port.ToInt32() != -1)
				{
					// Set exclusive communication parameters
					Serials.SetupComm(_Port,2560,16);
					
					// Set touche up communication parameters
					Serials.DCB dcb = new Serials.DCB();
					// Win32 requires DCBlength to hold the structure size before GetCommState
					// fills the structure.
					dcb.DCBlength = (uint)Marshal.SizeOf(dcb);
					if (Serials.GetCommState(_Port,ref dcb))
					{
						// Set setting
						dcb.BaudRate = port.BaudRate;
						// 8 data bits, no parity and one stop bit; only the baud rate comes from
						// the caller.
						dcb.Parity = 0;
						dcb.ByteSize = 8;
						dcb.StopBits = 0;

						// Clears the bits of the packed flag field that are zero in this mask and
						// keeps the rest as read from the driver.
						dcb.fBitFields &= 0xFFFFCF83;

						if( Serials.SetCommState(_Port,ref dcb))
						{
							// Initialize worker thead
							try
							{
								ThreadStart mwts = new ThreadStart(this.Worker);
								workerThread = new Thread(mwts);
								workerThread.IsBackground = true;
								workerThread.Start();

								// Yields the current time slice so the new worker can begin its
								// first read.
								Thread.Sleep(0);

								// started is set only after the thread is running, so a failure
								// above leaves Started false.
								started = true;
								return null;

							}
							catch 
							{
							}

							// Reached only when creating or starting the thread threw; a
							// half-started worker is aborted and joined before the handle is
							// closed.
							if (workerThread != null && workerThread.IsAlive)
							{
								workerThread.Abort();
								workerThread.Join();
							}
							workerThread = null;
						}
					}

					// if some error occured close handle
					Serials.CloseHandle(_Port);
				}

				// Reset
				_Port = IntPtr.Zero;
			}
			return new Errors(Errors.Error.ERROR_CANT_OPEN_SERIAL_PORT); 
		}

		
		/// <summary>
		/// Does nothing when not started. The handle is closed before the worker is aborted, and
		/// any exception from the abort is swallowed.
		/// </summary>
		public void Stop()
		{
            Logger.Log.Info("Stopping reader.");

			if (started)
			{
				started = false;

				// Close handle
				Serials.CloseHandle(_Port);

				// Kill worker thread
				if (workerThread != null && workerThread.IsAlive)
				{
					try
					{
                        workerThread.Abort();
					}
					catch 
					{
					}
				}
				workerThread = null;

				// Reset variables
				_Port = IntPtr.Zero;
			}
		}


		public delegate void ReaderEventHandler(object sender, ReaderEventArgs e);
		public event ReaderEventHandler ReadBuffer;

		
		/// <summary>
		/// Loops until ReadFile fails with an error other than pending I/O, or until an exception
		/// ends the thread. Example: the bytes '1', '2', 'x', '3', 13 raise ReadBuffer with "123",
		/// while a 13 with no digits collected raises nothing.
		/// </summary>
		private void Worker()
		{
			try
			{
				do
				{
					uint read = 0;

					_Event.Reset();
					if (!Serials.ReadFile(_Port,_Buffer,1,ref read,ref _Overlapped[0]))
					{
						if (Marshal.GetLastWin32Error() == Serials.ERROR_IO_PENDING)
						{
							// bWait is true, so this blocks until the byte arrives and sets read.
							Serials.GetOverlappedResult(_Port,ref _Overlapped[0],ref read,true);
						}
						else
						{
							break;
						}
					}

					
					// If we read any data
					if (read == 1)
					{
						if (_Buffer[0] == 13)
						{
							if (_Read > 0)
							{
								OnReadBuffer(new ReaderEventArgs(new string(_Reader, 0, (int)_Read)));

								_Read = 0;
								// Discards bytes still queued in the driver after the terminator,
								// so leftovers from the same scan do not start the next code.
								Serials.PurgeComm(_Port, Serials.PURGE_RXCLEAR);
							}
						}						
						else						
						{		
							// Convert byte to character and keep only digits
							char key = (char)_Buffer[0];

                            if (char.IsDigit(key))
							{
								// Digits past the 128th are dropped silently until the next
								// carriage return.
								if (_Read < _Reader.Length)
                                    _Reader[_Read++] = key;
							}		
						}
					}
					
				}
				while(true);
			}
			catch 
			{
			}
		}



        /// <summary>
        /// Raises the event on a new thread for each code so a slow handler never stalls the read
        /// loop; handlers for successive codes may run concurrently and in any order.
        /// </summary>
        protected virtual void OnReadBuffer(ReaderEventArgs args)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(OnReadBufferThread));
            thread.Start(args);
        }


        protected virtual void OnReadBufferThread(object arguments)
        {
            if (ReadBuffer != null)
            {
                ReadBuffer(this, (ReaderEventArgs)arguments);
            }
        }

        public bool Started { get => started; }
    }
}
