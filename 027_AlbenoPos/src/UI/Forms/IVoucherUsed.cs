using System.Collections.Specialized;

namespace Albeno.Pos.UI.Forms
{
    /// <summary>
    /// Records used vouchers with a tag id and lists them as strings.
    /// </summary>
    internal interface IVoucherUsed
    {
        void AddVoucherUsed(string voucher, int tagId);
        StringCollection GetVouchers { get; }
    }
}
