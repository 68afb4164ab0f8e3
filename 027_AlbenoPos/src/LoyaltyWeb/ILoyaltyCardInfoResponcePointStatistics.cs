/*
 * Integer point counters: points before the transaction, from the current transaction, total and
 * used, plus current-transaction points from payments and from articles.
 */
namespace Albeno.Pos.LoyaltyWeb
{
    public interface ILoyaltyCardInfoResponcePointStatistics
    {
        int PointsBeforeCurrentTransaction { get; set; }
        int PointsFromCurrentTransaction { get; set; }
        int TotalPoints { get; set; }
        int UsedPoints { get; set; }

        int PointsFromCurrentTransactionPayments { get; set; }
        int PointsFromCurrentTransactionArticles { get; set; }
    }
}
