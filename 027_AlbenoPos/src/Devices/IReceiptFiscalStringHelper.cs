/*
 * ValidateMethod returns Errors; BufferWrapped returns the string result.
 */
namespace Albeno.Pos.Devices {
    internal interface IReceiptFiscalStringHelper{
        Errors ValidateMethod();
        string BufferWrapped();
    }
}
