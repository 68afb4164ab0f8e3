/*
 * Exposes a receipt registration result as the ESIR_API RegisterReceiptResultType.
 */
using ESIR_API;

namespace Albeno.Pos.Devices
{
    internal interface IAdapterRegisterResultType
    {
        RegisterReceiptResultType ResultType { get; }
    }
}
