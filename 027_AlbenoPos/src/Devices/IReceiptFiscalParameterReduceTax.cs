/*
 * Exposes a single read-only ReduceTax bool.
 */
namespace Albeno.Pos.Devices {
    internal interface IReceiptFiscalParameterReduceTax {
        bool ReduceTax { get; }
    }
}
