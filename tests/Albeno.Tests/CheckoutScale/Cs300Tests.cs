using System;
using System.IO;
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
