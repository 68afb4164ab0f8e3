/*
 * Declares producing the bytes of a scale data request, which takes no arguments.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface IScaleDataRequestSerializer
    {
        byte[] Serialize();
    }
}
