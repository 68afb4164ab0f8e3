using System.Text;
using PosEcrDll;
using Xunit;

namespace Albeno.Tests.PosEcrDll
{
    public class EcrCommandTests
    {
        [Fact]
        public void SaleCommandIsFramedWithStxEtxAndLrc()
        {
            var data = new ECRCommand(1, 23, 1, 12345, 0, "", 42, 0).Data;

            Assert.Equal(56, data.Length);
            Assert.Equal(0x02, data[0]);
            Assert.Equal(0x03, data[54]);
            Assert.Equal("BS201" + "0001" + "0023" + "01" + "000000012345" + "00" + "000000000000" + "      " + "000042",
                Encoding.ASCII.GetString(data, 1, 53));
            byte lrc = 0;
            for (int i = 1; i < 55; i++) lrc ^= data[i];
            Assert.Equal(lrc, data[55]);
        }
    }
}
