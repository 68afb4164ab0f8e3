using System;
using System.Collections.Concurrent;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Devices.Scales;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.PosDevices
{
    /// <summary>
    /// The till's bar-code readers and scale (027 Reader, ReaderQR, Digi980), started as Master starts them, against
    /// the stand-ins on socat ptys linked as COMn in the working directory.
    /// </summary>
    public class ReaderAndScaleTests
    {
        private class Digi980Configuration : IScaleConfiguration
        {
            public ScaleModelType Model { get; set; }
            public int Port { get; set; }
            public int BaudRate { get; set; }
        }

        [Fact]
        public void ReaderKeepsTheDigitsOfEachCode()
        {
            using (var device = new BarcodeReader("COM2"))
            {
                device.Start();
                var codes = new BlockingCollection<string>();
                var reader = new Reader();
                reader.ReadBuffer += (sender, e) => codes.Add(e.Buffer);
                Assert.Null(reader.Start(new Serials.Port(2, 9600)));
                try
                {
                    // The reader drops what follows a code's end mark, so each code is sent once the one before is read.
                    device.Send("8600123456789");
                    Assert.True(codes.TryTake(out string first, 5000));
                    System.Threading.Thread.Sleep(200);
                    device.Send("86-0012");
                    Assert.True(codes.TryTake(out string second, 5000));
                    Assert.Equal("8600123456789", first);
                    Assert.Equal("860012", second);
                }
                finally
                {
                    reader.Stop();
                }
                Assert.Equal(20, new Reader().Start(new Serials.Port(9, 9600)).Ptr);
            }
        }

        [Fact]
        public void ReaderQRHandsOnTheWholeTextInQRMode()
        {
            using (var device = new BarcodeReader("COM3"))
            {
                device.Start();
                var codes = new BlockingCollection<ReaderEventArgs>();
                var reader = new ReaderQR();
                reader.ReadBuffer += (sender, e) => codes.Add(e);
                Assert.Null(reader.Start(new Serials.Port(3, 9600), new byte[] { 0x0D }));
                try
                {
                    device.Send("86-0012");
                    Assert.True(codes.TryTake(out ReaderEventArgs code, 5000));
                    Assert.Equal("860012", code.BufferTrim);

                    reader.IsQR = true;
                    device.Send("https://suf.example/v?vl=A1b2");
                    Assert.True(codes.TryTake(out ReaderEventArgs qr, 5000));
                    Assert.Equal("https://suf.example/v?vl=A1b2", qr.BufferTrim);
                }
                finally
                {
                    reader.Stop();
                }
                Assert.False(reader.Started);
            }
            Assert.NotNull(new ReaderQR().Start(new Serials.Port(3, 9600), new byte[] { 0x0D }));
        }

        [Fact]
        public void Digi980GivesTheStreamedWeight()
        {
            using (var device = new Digi980Scale("COM4"))
            {
                device.Weight = 1.234m;
                device.Start();
                var scale = Scale.Get(new Digi980Configuration { Model = ScaleModelType.DigiDs980, Port = 4, BaudRate = 9600 });
                scale.Start();
                try
                {
                    Assert.True(scale.Started);
                    Assert.Equal(1.234m, WaitForWeight(scale.Weight, w => w > 0));
                    device.Weight = 0;
                    Assert.Equal(-394m, WaitForWeight(scale.Weight, w => w == -394m));
                }
                finally
                {
                    scale.Stop();
                }
            }
        }

        static decimal WaitForWeight(Func<decimal> read, Func<decimal, bool> done)
        {
            var until = DateTime.Now.AddSeconds(5);
            decimal weight;
            while (!done(weight = read()) && DateTime.Now < until) System.Threading.Thread.Sleep(50);
            return weight;
        }
    }
}
