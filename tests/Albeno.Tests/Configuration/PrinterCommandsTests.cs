using Albeno.Pos.Configuration;
using Xunit;

namespace Albeno.Tests.Configuration
{
    public class PrinterCommandsTests
    {
        [Fact]
        public void EscPosCommandsHaveTheirBytes()
        {
            Assert.Equal(new byte[] { 0x1B, 0x74, 0x2E }, PrinterCommands.SetCodePageCyr(ProtocolType.Epson));
            Assert.Equal(new byte[] { 0x1F, 0x1B, 0x1F, 0xFF, 0x49, 0x0A, 0x00 }, PrinterCommands.SetCodePageCyr(ProtocolType.Base));
            Assert.Equal(new byte[] { 0x1D, 0x56, 0x30 }, PrinterCommands.CutPaper());

            byte[] test = PrinterCommands.PrintTestCyr();
            Assert.Equal(new byte[] { 0xE0, 0xE1, 0xE2 }, new[] { test[0], test[1], test[2] });
            Assert.Equal(new byte[] { 0x20, 0x0D, 0x0A }, new[] { test[test.Length - 3], test[test.Length - 2], test[test.Length - 1] });
        }
    }
}
