/*
 * Reads weights from a serial scale on a background thread and publishes the latest value under a
 * lock. Start opens the configured COM port for overlapped I/O, sets 8 data bits, no parity and
 * the configured baud rate, and starts the worker. The worker reads one byte at a time and gathers
 * the bytes between line feeds into a frame. It then checks fixed positions in the frame and
 * stores either a weight or a negative code. Stop closes the port and aborts the worker.
 */
using Albeno.Pos.Configuration;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Albeno.Pos.Devices.Scales
{
    internal class Digi980 : Scale
    {
        /// <summary>
        /// Every read reuses this single OVERLAPPED and one-byte buffer. The constructor ties the
        /// event to the OVERLAPPED and pins both.
        /// </summary>
        private Serials.OVERLAPPED[] _Overlapped = new Serials.OVERLAPPED[1];

        private byte[] _Buffer = new byte[1];

        /// <summary>
        /// True once a line feed has been seen, meaning incoming bytes are being collected into a
        /// frame.
        /// </summary>
        private bool _Lf;

        /// <summary>
        /// Manual-reset event that is signalled when an overlapped read completes. The worker
        /// resets it before each read.
        /// </summary>
        private ManualResetEvent _Event = new ManualResetEvent(false);

        private IntPtr _Port = IntPtr.Zero;

        /// <summary>
        /// Frame bytes since the last line feed, up to 128. A longer frame is dropped.
        /// </summary>
        private byte[] _Reader = new byte[128];

        /// <summary>
        /// Number of bytes in _Reader, which is also the next write position.
        /// </summary>
        private uint _Read;

        private Thread _Worker;

        /// <summary>
        /// The latest weight or negative code, read and written only under lock(this).
        /// </summary>
        private decimal _Weight;

        public override string Model
        {
            get
            {
                return "Digi DS-980";
            }
        }

        public Digi980(IScaleConfiguration configuration) : base(configuration)
        {
            this._Overlapped[0].hEvent = this._Event.Handle;
            Serials.Pin(this._Buffer, this._Overlapped);
        }

        public override void Start()
        {
            if (!this.Started)
            {
                // A missing configuration, or a port outside 1 to the maximum, leaves the scale
                // stopped without any error.
                if (this.configuration == null || this.configuration.Port < 1 || this.configuration.Port > SerialPortCommunicatorUtil.ComPortMaxValue)
                {
                    return;
                }
                // The "\\.\COM" prefix lets CreateFile open ports above COM9. The handle is opened
                // exclusive and overlapped, and the worker's reads depend on the overlapped mode.
                this._Port = Serials.CreateFile(string.Concat("\\\\.\\COM", this.configuration.Port), Serials.GENERIC_READ | Serials.GENERIC_WRITE, Serials.NO_SHARE, IntPtr.Zero, Serials.OPEN_EXISTING, Serials.FILE_FLAG_OVERLAPPED, IntPtr.Zero);
                // -1 is INVALID_HANDLE_VALUE, meaning the port could not be opened.
                if (this._Port.ToInt32() != -1)
                {
                    Serials.SetupComm(this._Port, 256, 256);
                    Serials.DCB dCB = new Serials.DCB();
                    // GetCommState needs DCBlength set to the struct size.
                    dCB.DCBlength = (uint)Marshal.SizeOf(dCB);
                    if (Serials.GetCommState(this._Port, ref dCB))
                    {
                        dCB.BaudRate = (uint)this.configuration.BaudRate;
                        dCB.Parity = 0;
                        dCB.ByteSize = 8;
                        // In the DCB, 0 parity means no parity and 0 stop bits means one stop bit.
                        dCB.StopBits = 0;
                        // The mask clears a set of flag bits in fBitFields and keeps the rest as
                        // the driver reported them.
                        dCB.fBitFields = dCB.fBitFields & 4294954883u;
                        if (Serials.SetCommState(this._Port, ref dCB))
                        {
                            try
                            {
                                this._Worker = new Thread(this.Worker);
                                this._Worker.Start();
                                // Sleep(0) gives up the rest of this time slice, giving the new
                                // worker a chance to run.
                                Thread.Sleep(0);
                                this._Lf = false;
                                this._Read = 0;
                                this.started = true;
                                // Until the first good frame arrives, Weight returns this code.
                                // The worker sets the same code for a zero or negative reading.
                                this._Weight = new decimal(-394);
                            }
                            catch
                            {
                                // On failure the worker is aborted and joined and the port is
                                // closed. Started stays false, so Start can be called again.
                                if (this._Worker != null && this._Worker.IsAlive)
                                {
                                    this._Worker.Abort();
                                    this._Worker.Join();
                                }
                                this._Worker = null;
                                Serials.CloseHandle(this._Port);
                                this._Port = IntPtr.Zero;
                            }
                        }
                        else
                        {
                            Serials.CloseHandle(this._Port);
                            this._Port = IntPtr.Zero;
                        }
                    }
                    else
                    {
                        Serials.CloseHandle(this._Port);
                        this._Port = IntPtr.Zero;
                    }
                }
                else
                {
                    this._Port = IntPtr.Zero;
                }
            }
        }

        public override void Stop()
        {
            if (this.started)
            {
                // Started is cleared first. The port is then closed before the worker is aborted
                // and joined, and any error from the abort is ignored.
                this.started = false;
                Serials.CloseHandle(this._Port);
                if (this._Worker != null && this._Worker.IsAlive)
                {
                    try
                    {
                        this._Worker.Abort();
                        this._Worker.Join();
                    }
                    catch
                    {
                    }
                }
                this._Worker = null;
                this._Port = IntPtr.Zero;
            }
        }

        public override decimal Weight()
        {
            decimal weight;
            // The lock pairs with the private setter that the worker calls, so a reader never sees
            // a half-written decimal.
            lock (this)
            {
                weight = this._Weight;
            }
            return weight;
        }

        private void Weight(decimal weight)
        {
            lock (this)
            {
                this._Weight = weight;
            }
        }

        private void Worker()
        {
            // Any exception, including the abort raised by Stop, ends the worker without a report.
            try
            {
                // Bytes already queued before the worker started are discarded.
                Serials.PurgeComm(this._Port, Serials.PURGE_RXCLEAR);
                while (true)
                {
                    uint bytesRead = 0;
                    this._Event.Reset();
                    // On an overlapped handle, ReadFile normally returns false with
                    // ERROR_IO_PENDING, and GetOverlappedResult then waits for the byte. Any other
                    // error ends the worker and leaves the last weight in place.
                    if (!Serials.ReadFile(this._Port, this._Buffer, 1, ref bytesRead, ref this._Overlapped[0]))
                    {
                        if (Marshal.GetLastWin32Error() != Serials.ERROR_IO_PENDING)
                        {
                            return;
                        }
                        Serials.GetOverlappedResult(this._Port, ref this._Overlapped[0], ref bytesRead, true);
                    }
                    if (bytesRead == 1)
                    {
                        // Bytes other than a line feed (10) are stored only inside a frame, so
                        // bytes before the first line feed are dropped.
                        if (this._Buffer[0] != 10)
                        {
                            if (this._Lf)
                            {
                                // An overlong frame is abandoned: the input queue is purged,
                                // collection waits for the next line feed, and -395 is stored.
                                if (this._Read >= this._Reader.Length)
                                {
                                    this._Lf = false;
                                    this._Read = 0;
                                    Serials.PurgeComm(this._Port, Serials.PURGE_RXCLEAR);
                                    this.Weight(new decimal(-395));
                                }
                                else
                                {
                                    uint position = this._Read;
                                    this._Read = position + 1;
                                    this._Reader[position] = this._Buffer[0];
                                }
                            }
                        }
                        else if (!this._Lf)
                        {
                            // A line feed outside a frame starts one. A line feed inside a frame
                            // ends it, and the frame is checked in the branches below.
                            this._Lf = true;
                            this._Read = 0;
                        }
                        else if (this._Read <= 17 || this._Reader[2] != 13 || this._Reader[3] != 48 || this._Reader[10] != 13)
                        {
                            // A frame is rejected unless it has more than 17 bytes, carriage
                            // returns (13) at positions 2 and 10, and '0' (48) at position 3.
                            // Rejection purges the input, stores -395 and waits for a new line
                            // feed.
                            this._Lf = false;
                            this._Read = 0;
                            Serials.PurgeComm(this._Port, Serials.PURGE_RXCLEAR);
                            this.Weight(new decimal(-395));
                        }
                        else
                        {
                            // The status bits of byte 1 are tested in order, and the first one
                            // that matches stores its negative code instead of a weight.
                            if ((this._Reader[1] & 1) != 0)
                            {
                                this.Weight(new decimal(-390));
                            }
                            else if ((this._Reader[1] & 256) != 0)
                            {
                                this.Weight(new decimal(-389));
                            }
                            else if ((this._Reader[1] & 4096) != 0)
                            {
                                this.Weight(new decimal(-393));
                            }
                            else if ((this._Reader[1] & 65536) == 0)
                            {
                                // Positions 4-5 hold the whole part and positions 7-9 hold three
                                // decimals, each an ASCII digit minus 48. Example: "12" and "345"
                                // give 12.345.
                                decimal weight = (decimal)((this._Reader[4] - 48) * 10 + this._Reader[5] - 48) + (decimal)(this._Reader[7] - 48) * new decimal(1, 0, 0, false, 1) + (decimal)(this._Reader[8] - 48) * new decimal(1, 0, 0, false, 2) + (decimal)(this._Reader[9] - 48) * new decimal(1, 0, 0, false, 3);
                                // A zero or negative reading stores the same code that Start sets.
                                if (weight <= 0)
                                {
                                    this.Weight(new decimal(-394));
                                }
                                else
                                {
                                    this.Weight(weight);
                                }
                            }
                            else
                            {
                                this.Weight(new decimal(-392));
                            }
                            // _Lf stays true after a good frame, so the bytes that follow are
                            // collected straight away as the next frame.
                            this._Read = 0;
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
