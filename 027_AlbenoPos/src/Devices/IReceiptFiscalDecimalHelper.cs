/*
 * ValidateMethod returns Errors; Buffer is a nullable decimal, so callers must handle null.
 */
namespace Albeno.Pos.Devices {
    internal interface IReceiptFiscalDecimalHelper {
        Errors ValidateMethod();
        decimal? Buffer { get; }

    }
}
