/*
 * Declares producing the bytes of a status information request, which takes no arguments.
 */
namespace Albeno.Ixnenor.Cs300.Core
{
    internal interface IStatusInformationRequestSerializer
    {
        byte[] Serialize();
    }
}
