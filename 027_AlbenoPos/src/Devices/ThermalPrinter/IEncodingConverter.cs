/*
 * Converts one string into another.
 */
namespace Albeno.Pos.Devices.ThermalPrinter {

    internal interface IEncodingConverter {
        string Convert(string input);
    }
}
