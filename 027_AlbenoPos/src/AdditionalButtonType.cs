/*
 * Names the additional buttons as one enum whose values follow declaration order;
 * IButtonLayoutHelper.SetAdditionalButtonEnabled takes one of these members.
 */
using System.Windows.Forms;
using Albeno.Pos.Configuration;
using Albeno.Pos.Devices;
using Albeno.Pos.Hosts;
using Albeno.Pos.UI.Forms;

namespace Albeno.Pos
{
    /// <summary>
    /// No member has an explicit value, so each one equals its position: Hold is 0, Reset is 1, and
    /// SearchTradeItems, the forty-fifth member, is 44. Inserting, removing or reordering a member
    /// renumbers every member after it, which changes any value that is cast to an integer or
    /// stored.
    /// </summary>
    internal enum AdditionalButtonType
    {
        Hold,
        Reset,
        Duplicate,
        Price,
        Back,
        BackSplit,
        Coupons,
        Partner,
        Card,
        KposStatus,
        Display,
        PaperCut,
        Document,
        Invoice,
        WPosSPos,
        KposImport,
        Deposit,
        EndSession,
        Logoff,
        KposCard,
        ExternalLoyalty,
        LoyaltyPromoCoupon,
        FreeTradeItems,
        CashAccount,
        ForcedDiscountItems,
        FiscalPrintImportedDocuments,
        ActivateLoyaltyCard,
        EnableReplenish,
        EnableSelfScan,
        EnableUBP,
        EmbassiesNonFiscal,
        EnableGiftCard,
        AdministrativeBan,
        ExportItemsToDocument,
        OnLineVoucherStatusChange,
        EnableDiscountBestBeforeScales,
        EnableMScan,
        FiscalAdvance,
        PosTerminalLastTransaction,
        ExternalAppClient,
        GiftVoucher,
        PosTerminalArchive,
        Cover,
        Drawer,
        SearchTradeItems
    }
}
