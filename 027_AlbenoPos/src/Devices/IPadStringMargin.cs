/*
 * Exposes a single read-only string, also declared on IQrCodeGenerator.
 */
namespace Albeno.Pos.Devices {
    internal interface IPadStringMargin{
        string PadStringMargin { get; }

    }
}
