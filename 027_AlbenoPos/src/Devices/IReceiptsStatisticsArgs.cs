/*
 * Set takes a ReceiptsStatistics and returns nothing.
 */
namespace Albeno.Pos.Devices {

    internal interface IReceiptsStatisticsArgs {

        void Set(ReceiptsStatistics receiptsStatistics);

    }
}
