/*
 * Read-only search results, a preview model and header text.
 */
namespace Albeno.Pos.Discounts {
    using Albeno.Pos.UI.Controls;

    internal interface IDiscountBarCodeDManualLayout {
        Search.ResultCollection Results { get;  }
        ResultExtendedPreviewModel PreviewModel { get; }
        string HeaderInfo { get; }
    }
}
