using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using ESIR_API.Print;
using Xunit;

namespace Albeno.Tests.Win32
{
    public class SerialsTests
    {
        [Fact]
        public void PortOpenedThroughSerialsWritesFrameAndReadsTheReply()
        {
            var dir = Path.Combine(Path.GetTempPath(), "win32-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string com = Path.Combine(dir, "COM3"), peer = Path.Combine(dir, "peer");
            var socat = Process.Start(new ProcessStartInfo("socat",
                $"pty,link={com},raw,echo=0 pty,link={peer},raw,echo=0") { UseShellExecute = false });
            try
            {
                for (int i = 0; i < 50 && !(File.Exists(com) && File.Exists(peer)); i++) Thread.Sleep(100);
                Assert.Equal(-1, Serials.CreateFile(Path.Combine(dir, "COM9"), 0xC0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero).ToInt32());

                // Opened and set up as PrintSerial.StartPrinter does, with a shorter read timeout.
                IntPtr port = Serials.CreateFile(com, 0xC0000000, 0, IntPtr.Zero, 3, 0x40000000, IntPtr.Zero);
                Assert.NotEqual(-1, port.ToInt32());
                Serials.SetupComm(port, 1024, 1024);
                var dcb = new Serials.DCB();
                dcb.DCBlength = (uint)Marshal.SizeOf(dcb);
                Assert.True(Serials.GetCommState(port, ref dcb));
                dcb.BaudRate = 9600; dcb.Parity = 0; dcb.ByteSize = 8; dcb.StopBits = 0;
                dcb.fBitFields &= 0xFFFFCF83;
                Assert.True(Serials.SetCommState(port, ref dcb));
                var timeouts = new Serials.COMMTIMEOUTS { ReadIntervalTimeout = 100, ReadTotalTimeoutConstant = 500, WriteTotalTimeoutMultiplier = 100, WriteTotalTimeoutConstant = 10000 };
                Assert.True(Serials.SetCommTimeouts(port, ref timeouts));

                using (var fromPort = new FileStream(peer, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var toPort = new FileStream(peer, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
                {
                    byte[] frame = { 0x01, 0x25, 0x20, 0x4A, 0x05, 0x30, 0x03 };
                    var overlapped = new Serials.OVERLAPPED();
                    uint count = 0;
                    Assert.True(Serials.WriteFile(port, frame, (uint)frame.Length, ref count, ref overlapped));
                    Assert.Equal((uint)frame.Length, count);
                    var received = new byte[frame.Length];
                    for (int got = 0; got < frame.Length; ) got += fromPort.Read(received, got, frame.Length - got);
                    Assert.Equal(frame, received);

                    byte[] reply = { 0x06, 0x15, 0x16 };
                    toPort.Write(reply, 0, reply.Length);
                    toPort.Flush();
                    var buffer = new byte[8];
                    Assert.True(Serials.ReadFile(port, buffer, 8, ref count, ref overlapped));
                    Assert.Equal(reply, buffer.Take((int)count));
                    uint transferred = 0;
                    Assert.True(Serials.GetOverlappedResult(port, ref overlapped, ref transferred, false));
                    Assert.Equal(count, transferred);

                    // A silent line ends the read at the total timeout with no bytes.
                    var watch = Stopwatch.StartNew();
                    Assert.True(Serials.ReadFile(port, buffer, 1, ref count, ref overlapped));
                    Assert.Equal(0u, count);
                    Assert.InRange(watch.ElapsedMilliseconds, 400, 3000);
                }
                Assert.True(Serials.CloseHandle(port));
            }
            finally
            {
                socat.Kill();
                socat.WaitForExit();
                Directory.Delete(dir, true);
            }
        }
    }
}
