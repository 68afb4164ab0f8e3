/*
 * Integer voucher counts: available for issue, issued, total and used.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    public interface ILoyaltyCardInfoResponceVoucherStatistics
    {
        int AvailableForIssue { get; set; }
        int Issued { get; set; }
        int Total { get; set; }
        int Used { get; set; }
    }
}
