/*
 * ValidateMethod returns Errors; Buffer is a nullable DateTime, so callers must handle null.
 */
namespace Albeno.Pos.Devices {
    using System;

    internal interface IReceiptFiscalDateTimeHelper{
        Errors ValidateMethod();
        DateTime? Buffer { get; }

    }
}
