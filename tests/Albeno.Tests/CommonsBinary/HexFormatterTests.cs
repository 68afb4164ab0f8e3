using Albeno.Commons.Binary;
using Xunit;

namespace Albeno.Tests.CommonsBinary
{
    public class HexFormatterTests
    {
        [Fact]
        public void BytesAreFormattedAsPaddedHex()
        {
            Assert.Equal("{0x02, 0xAB, 0x10}", ByteArrayHexFormatter.Format(new byte[] { 0x02, 0xAB, 0x10 }));
            Assert.Equal("{}", ByteArrayHexFormatter.Format(new byte[0]));
            Assert.Equal("null", ByteArrayHexFormatter.Format(null));
        }
    }
}
