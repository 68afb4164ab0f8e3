/*
 * Trim returns a string; HeadersTrim takes a Headers and returns nothing.
 */
namespace Albeno.Pos.Devices {
    using Albeno.Pos.Devices.ThermalPrinter;

    internal interface IStringLineTrim{
        string Trim(string input);
        void HeadersTrim(Headers headers);

    }
}
