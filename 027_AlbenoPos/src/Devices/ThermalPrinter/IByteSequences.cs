/*
 * Three printer command byte arrays exposed as read-only properties.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {
    internal interface IByteSequences {
        byte[] OpenDrawer { get; }
        byte[] PaperCut { get; }
        byte[] PrintMode  { get; }
    }
}
