namespace Albeno.Pos.UI.Controls
{
    /// <summary>
    /// Extended preview modes
    /// </summary>
    internal enum ResultExtendedPreviewModel
    {
        /// <summary>
        /// Bill totals
        /// </summary>
        BillPreview = 0,

        /// <summary>
        /// Regular items
        /// </summary>
        RegularPreview = 1,

        /// <summary>
        /// Regular draft items with forced discounts
        /// </summary>
        ForcedDiscountPreview = 2,

        /// <summary>
        /// Objava cena in new precision
        /// </summary>
        UBP = 3,

        /// <summary>
        /// RegularPreview
        /// </summary>
        RegularShort = 4,

        /// <summary>
        /// Clerks Bill display
        /// </summary>
        ClerkPreview = 5,

        /// <summary>
        /// Vauchers list
        /// </summary>
        VoucherList = 6,

        /// <summary>
        /// Vauchers list for release from torlevik web service
        /// </summary>
        VoucherListReleased = 7,

        /// <summary>
        /// Higlight preview 2D distribution
        /// </summary>
        HighLight2D = 8,

        /// <summary>
        /// Regular preview extended
        /// </summary>
        RegularPreviewExtended = 9,

        /// <summary>
        /// Preview mode will show the selected items
        /// </summary>
        SelectedItemsPreview = 10,

        /// <summary>
        /// Preview mode will show 
        /// symbois in 2x6 matrix
        /// </summary>
        HighLightSymbols = 11,

        /// <summary>
        /// Preview mode will show selected items
        /// with extended captions ans short previews
        /// </summary>
        Short = 12,

        /// <summary>
        /// Preview mode will show the selected items
        /// </summary>
        SelectedItemsPreviewShort = 13,

        /// <summary>
        /// Another layout for bill totals besides BillPreview.
        /// </summary>
        BillPreview2 = 14,

        /// <summary>
        /// Shows the POS transaction log.
        /// </summary>
        PosTransactionLog = 15,

        /// <summary>
        /// Shows barcode discounts applied to the whole bill.
        /// </summary>
        BarcodeBillDiscounts = 16,

        /// <summary>
        /// Shows barcode discounts applied to single trade items.
        /// </summary>
        BarcodeTradeItemDiscounts = 17,
        
        /// <summary>
        /// Centered layout, mps, user defined
        /// </summary>
        ShortCenter = 18,
    }
}
