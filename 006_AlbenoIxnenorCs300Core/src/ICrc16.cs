/*
 * Declares a calculation that maps one 16-bit unsigned value to another.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface ICrc16
    {
        ushort Calculate(ushort input);
    }
}
