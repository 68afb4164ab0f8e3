/*
 * Talks to a printer over a serial port to learn its model, while nearly every IFiscal member does
 * nothing. Start opens COM{port.Ptr}, attaches the receive handler (or, under Mono, a polling
 * thread), sends a model request and blocks on the SynchronizationManager until the first receive
 * signals it or the wait times out. The receive path queues incoming bytes in ReadBuffer, and
 * DataAvailable drains them. It discards four-byte groups whose first byte has the bit pattern
 * tested there and passes every other byte to SetPrinterId, which sets printerModelId. Started
 * turns true only after a receive has happened, and SetBytes and Stop depend on it.
 */
namespace Albeno.Pos.Configurator.Devices {
    #region Using Directives

    using System;
    using System.Collections.Specialized;
    using System.Net.Sockets;
    using System.IO.Ports;
    using System.Collections.Concurrent;
    
    using Albeno.Pos.Configurator;
    using Albeno.Commons.Threading;

    #endregion

    internal class TpSerial : IFiscal, IPrinterModel {
        /// <summary>
        /// Set by the receive handler, not by opening the port, so Started means the printer has
        /// sent data. Stop clears it.
        /// </summary>
        bool _portOpened;
        SerialPort _printer;

        private int timeoutCheck = 3000;

        /// <summary>
        /// A concurrent queue, because the bytes are added on the receive thread while other
        /// threads may read it.
        /// </summary>
        private ConcurrentQueue<byte> ReadBuffer = new ConcurrentQueue<byte>();
        SynchronizationManager synchronizationManager;
        /// <summary>
        /// Reset to Undefined in every Start before the model request, so only replies after that
        /// point decide the model.
        /// </summary>
        private EscPosPrinterModelId printerModelId = EscPosPrinterModelId.Undefined;

        #region IPrinterModel Members
        public EscPosPrinterModelId PrinterModelId {
          get { return printerModelId; }
        }
        #endregion

        #region IFiscal Members
        
        public Errors SetTime() {
            return null;
        }

        public Errors Time(ref DateTime date) {
            return null;
        }

        public Errors Detects(Fiscals.Detects detects) {
            return null;
        }

        public Errors Document() {
            return null;
        }

        public Errors Document(string buffer) {
            return null;
        }

        public Errors Document(Fiscals.Opens opens) {
            return null;
        }

        public Errors Document(Fiscals.Opens opens, StringCollection buffer) {
            return null;
        }



        public Errors Record(int ptr) {
            return null;
        }

        public Errors Record(int start, int end) {
            return null;
        }

        public Errors Record(Fiscals.Record record, bool names) {
            return null;
        }

        public Errors Record(Fiscals.Record record) {
            return null;
        }

        public Errors Record(Fiscals.Records records) {
            return null;
        }

        public Errors Record(ref System.Collections.Generic.List<object> records, byte id, string content) {
            return null;
        }


        public Errors Report(bool all) {
            return null;
        }

        public Errors ReportX(bool partial) {
            return null;
        }

        public Errors ReportZ() {
            return null;
        }

        /// <summary>
        /// Does nothing and returns null when Started is already true. The SynchronizationManager
        /// is created once and reused by later Starts.
        /// </summary>
        public Errors Start(Serials.Port port) {
            Errors result = null;

            if (!Started) {
                if (synchronizationManager == null) {
                    synchronizationManager = new SynchronizationManager(false);
                }

                try {
                    // Opens with 8 data bits, no parity and one stop bit; for example, port.Ptr 3
                    // gives "COM3".
                    _printer = new SerialPort(String.Format("COM{0}", port.Ptr), (int)port.Baud, Parity.None, 8, StopBits.One);

                    _printer.DtrEnable = true;
                    try {
                        _printer.ReceivedBytesThreshold = 1;
                    } catch (NotImplementedException) {
                        // Mono has no threshold; its reader below takes every arrival.
                    }
                    _printer.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);

                    if (!_printer.IsOpen) {
                        _printer.Open();

                        // Mono raises no DataReceived on Linux, so a background thread reads the port instead.
                        if (Type.GetType("Mono.Runtime") != null) {
                            new System.Threading.Thread(ReadWithoutEvent) { IsBackground = true }.Start();
                        }
                    }

                    printerModelId = EscPosPrinterModelId.Undefined;
                    GetPrinterModelId();

                    // Every receive calls Set in its finally block, so any reply, even one not
                    // recognised, ends this wait. With no reply, the timeout branch closes the
                    // port and Started stays false.
                    synchronizationManager.Wait(timeoutCheck);
                }
                catch (SynchronizationManagerTimeoutException ex) {
                    if (_printer.IsOpen) _printer.Close();
                    result = new Errors("SynchronizationManagerTimeoutException >> " + ex.Message);
                }
                catch (SynchronizationManagerException ex) {
                    if (_printer.IsOpen) _printer.Close();
                    result = new Errors("SynchronizationManagerException >> " + ex.Message);
                }
                catch (Exception ex) {
                    result = new Errors("Exception >> " + ex.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Hands each arrival to the DataReceived handler until the port is closed or fails.
        /// </summary>
        private void ReadWithoutEvent() {
            try {
                while (_printer.IsOpen) {
                    // Polls every 10 ms. The handler ignores its event arguments, so passing null
                    // is enough.
                    if (_printer.BytesToRead > 0) SerialPort_DataReceived(_printer, null);
                    else System.Threading.Thread.Sleep(10);
                }
            } catch (Exception e) when (e is System.IO.IOException || e is InvalidOperationException) {
                // Only I/O and invalid-operation exceptions end the loop quietly; any other
                // exception escapes the thread.
                Logger.Log.Warn("Reading the port has stopped.", e);
            }
        }

        //Receive data from the printer

        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e) {
            // The finally block signals the waiting Start even when reading throws.
            try {
                var count = _printer.BytesToRead;
                var readbytes = new Byte[count];
                var readcount = _printer.Read(readbytes, 0, count);

                if (readcount > 0) {
                    foreach (var b in readbytes) {
                        ReadBuffer.Enqueue(b);
                    }
                    DataAvailable();
                }

                
                // Set on every call, even when no byte was read, which makes Started true.
                _portOpened = true;
            } finally {
                synchronizationManager.Set();
            }
        }

        /// <summary>
        /// Handles the head of the queue until it is empty or a status group is incomplete. A head
        /// byte with bits 0, 1 and 7 clear and bit 4 set, such as 16, is treated as the start of a
        /// four-byte group. For example, with {16, a, b, c} queued, the four bytes are dropped and
        /// the loop goes on. With {16, a, b, c, 32} (count 5), nothing is removed and the method
        /// returns, leaving 32 for a later arrival. Any other head byte, such as 32, goes to
        /// SetPrinterId.
        /// </summary>
        internal void DataAvailable() {
            //Check first byte
            while(true) {
                byte b;
                if(!ReadBuffer.TryPeek(out b)) return;

                if (b.IsBitNotSet(0) && b.IsBitNotSet(1) && b.IsBitSet(4) && b.IsBitNotSet(7)) {
                    if (HasAutomaticStatusBack()) continue;
                    return;
                }

                SetPrinterId();
            }


        }

        /// <summary>
        /// Always removes one byte. Bytes 32, 25 and 99 select a model, and later such bytes
        /// overwrite it. Bytes 17, 254 and 255 are skipped. Any other byte sets Unknown only while
        /// the model is still Undefined.
        /// </summary>
        private void SetPrinterId() {
            //read first byte
            byte b;
            if (!ReadBuffer.TryDequeue(out b)) return;

            if(b == 32) {
                printerModelId = EscPosPrinterModelId.BirchCPQ3;
                return;
            }
            if (b == 25) {
                printerModelId = EscPosPrinterModelId.Ncr7199;
                return;
            }
            if (b == 99) {
                printerModelId = EscPosPrinterModelId.BirchA530;
                return;
            }
            if (b == 17 || b == 254 || b == 255) return;
            if(printerModelId == EscPosPrinterModelId.Undefined) {
                printerModelId = EscPosPrinterModelId.Unknown;
            }
            
        }

        /// <summary>
        /// Counts the whole queue, not just the group: four bytes are removed only when the total
        /// count is a multiple of four, for example 8 queued bytes lose the first four. The removed
        /// bytes are thrown away.
        /// </summary>
        private bool HasAutomaticStatusBack() {
            bool result = true;
            if(ReadBuffer.Count % 4 == 0) {
                var buffer = new Byte[4];
                for(int i = 0; i < 4; ++i) {
                    if(!ReadBuffer.TryDequeue(out buffer[i])){
                        result = false;
                        return result;
                    }
                }
            } else {
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// The reply arrives through the receive handler and is read by DataAvailable.
        /// </summary>
        private void GetPrinterModelId() {
            Write(new byte[] { 29, 73, 0x01 });
        }

        #region Write
        /// <summary>
        /// Checks nothing, so it throws if called before Start has created and opened the port.
        /// </summary>
        public void Write(byte[] bytes) {
                _printer.Write(bytes, 0, bytes.Length);
        }
        #endregion

        /// <summary>
        /// Null or empty input counts as success. Writing needs Started; if Started is false, an
        /// error is returned, and any exception becomes an error with its message.
        /// </summary>
        public Errors SetBytes(byte[] bytes) {
            try {
                if (bytes != null) {
                    if (bytes.Length == 0) return null;

                    if (Started) {
                        _printer.Write(bytes, 0, bytes.Length);
                    } else {
                        return new Errors("Communication port is closed");
                    }
                }
            } catch (Exception ex) {
                return new Errors(ex.Message);
            }
            return null;
        }

        public Errors Status() {
            return null;
        }

        /// <summary>
        /// Closes only when a reply has arrived; otherwise the port is left as it is.
        /// </summary>
        public void Stop() {
            if(Started) {
                _printer.Close();
                _portOpened = false;
            }
        }

        public Errors Tariffs(Fiscals.Tariffs tariffs) {
            return null;
        }

        public bool Bit3 {
            get { return false; }
        }

        public bool Detect {
            get { return false; }
        }

        public bool Error {
            get { return false; }
        }

        public bool ErrorModule {
            get { return false; }
        }

        public bool Fiscalized {
            get { return false; }
        }

        public bool HasDocument {
            get { return false; }
        }

        public bool HasReceipt {
            get { return false; }
        }

        public bool Started {
            get { return _portOpened; }
        }

        public User User {
            get { return null; }
        }

        public bool NoSetup {
            get { return false; }
        }

        #endregion
    }
}
