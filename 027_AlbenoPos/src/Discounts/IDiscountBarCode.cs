/*
 * Read-only view of a barcode discount: id, code, name, validity dates, loyalty and manual flags,
 * and its detail list.
 */
namespace Albeno.Pos.Discounts {
    using System;
    using System.Collections.Generic;

    internal interface IDiscountBarCode {
        int DiscountId { get; }
        string DiscountCode { get; }
        string Name { get; }
        DateTime DateFrom { get; }
        DateTime DateUntil { get; }
        bool IsLoyalty { get; }
        IList<DiscountBarCodeDetail> DiscountBarCodeDetails { get; }
        bool AllowManual { get; }
    }
}
