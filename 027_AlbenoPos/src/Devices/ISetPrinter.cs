/*
 * Parameterless action that returns a bool.
 */
namespace Albeno.Pos.Devices {
    internal interface ISetPrinter{
        bool SetPrinter();
    }
}
