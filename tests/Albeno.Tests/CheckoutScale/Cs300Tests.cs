using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Albeno.Ixnenor.Cs300.Core;
using StandIns.Devices;
using Xunit;

namespace Albeno.Tests.CheckoutScale
{
    public class Cs300Tests
    {
        [Fact]
        public void LogsOnTakesUnitDataAndReturnsTheWeight()
        {
            string link = Link();
            using (var scale = new Cs300Scale(link) { Weight = 1.25m })
            {
                BizerbaCs300 cs300 = Start(scale, link);
                cs300.SetUnitData(new Unit { Price = 1.5f, Text = "Jabuke" });
                Assert.True(scale.LoggedOn);

                ScaleData data = cs300.GetScaleData();
                Assert.Equal(1.25f, data.Weight);
                Assert.Equal(1.5f, data.UnitPrice);
                Assert.Equal(1.88f, data.TotalPrice);
            }
        }

        [Fact]
        public void ZeroWeightRaisesZeroMeasurement()
        {
            string link = Link();
            using (var scale = new Cs300Scale(link) { Weight = 0m })
            {
                BizerbaCs300 cs300 = Start(scale, link);
                cs300.SetUnitData(new Unit { Price = 2f });
                Assert.Throws<ZeroMeasurement>(() => cs300.GetScaleData());
            }
        }

        [Fact]
        public void AWeighingThatAsksForTheChecksumReturnsTheWeightTheScaleGivesAfterIt()
        {
            string link = Link();
            // The scale asks for the checksum at the weighing, takes it, weighs 1.25 kg once, and then finds its
            // platter empty (NAK, status 30).
            var answers = new Queue<string>(new[] { "\u000211\u001b2AB\u0003", "\u000211\u001b1\u0003",
                "\u000202\u001b3\u001b01250\u001b000150\u001b000188\u0003", "\u0015", "\u000209\u001b30\u0003" });
            using (var pty = new SocatPty(link))
            {
                new Thread(() =>
                {
                    try
                    {
                        for (int b, last = 0; answers.Count > 0 && (b = pty.Input.ReadByte()) >= 0; last = b)
                            if (b == 0x03 || (b == 0x05 && last == 0x04)) pty.Write(Encoding.ASCII.GetBytes(answers.Dequeue()));
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
                BizerbaCs300 cs300 = BizerbaCs300.Create(new Albeno.Ixnenor.Cs300.Core.Configuration { SerialPortName = link, CommunicationTimeout = 2000 });

                Assert.Equal(1.25f, cs300.GetScaleData().Weight);
            }
        }

        static string Link()
        {
            return Path.Combine(Path.GetTempPath(), "cs300" + Guid.NewGuid().ToString("N"));
        }

        static BizerbaCs300 Start(Cs300Scale scale, string link)
        {
            scale.Start();
            return BizerbaCs300.Create(new Albeno.Ixnenor.Cs300.Core.Configuration { SerialPortName = link, CommunicationTimeout = 2000 });
        }
    }
}
