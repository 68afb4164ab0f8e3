// Shared by the serial stand-ins in this folder, not part of the product: socat's pty,link=LINK,raw,echo=0 joined to
// this process, so that a driver opening LINK as its serial port talks to the stand-in. What the driver writes is read
// from Input; Write sends bytes to the driver. Dispose stops socat and deletes the link.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace StandIns.Devices
{
    public sealed class SocatPty : IDisposable
    {
        readonly string link;
        Process socat;

        public SocatPty(string link)
        {
            this.link = link;
            File.Delete(link);
            socat = Process.Start(new ProcessStartInfo("socat", "pty,link=" + link + ",raw,echo=0 STDIO")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            Input = socat.StandardOutput.BaseStream;
            Output = socat.StandardInput.BaseStream;
            for (int i = 0; i < 100 && !File.Exists(link); i++) Thread.Sleep(50);
        }

        public Stream Input { get; private set; }

        public Stream Output { get; private set; }

        public void Write(byte[] bytes)
        {
            Output.Write(bytes, 0, bytes.Length);
            Output.Flush();
        }

        public void Dispose()
        {
            if (socat == null) return;
            socat.StandardInput.Close();
            if (!socat.WaitForExit(3000)) socat.Kill();
            socat = null;
            File.Delete(link);
        }
    }
}
