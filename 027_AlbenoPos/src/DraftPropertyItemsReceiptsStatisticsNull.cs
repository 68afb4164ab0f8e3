/*
 * Statistics builder whose AddItems leaves both the statistics and the draft untouched.
 */
using Albeno.Pos.Devices;

namespace Albeno.Pos
{
    class DraftPropertyItemsReceiptsStatisticsNull : IDraftPropertyItemsReceiptsStatisticsBuild
    {		
        public void AddItems(ReceiptsStatistics statistics, Draft draft)
        { }
    }
}
