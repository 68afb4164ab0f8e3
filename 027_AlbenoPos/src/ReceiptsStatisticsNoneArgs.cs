/*
 * No-op IReceiptsStatisticsArgs: Set leaves every field of the statistics as it is.
 */
using Albeno.Pos.Devices;
namespace Albeno.Pos
{
    internal class ReceiptsStatisticsNoneArgs : IReceiptsStatisticsArgs
    {
        #region IReceiptsStatisticsArgs Members
        public void Set(ReceiptsStatistics receiptsStatistics)
        {
        }
        #endregion
    }
}
