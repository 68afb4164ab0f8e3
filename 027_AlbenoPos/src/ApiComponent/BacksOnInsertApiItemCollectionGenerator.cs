/*
 * Builds a BacksOnInsertApiItemCollection from three inputs, storing the ProfitApp flag, the
 * StartLife code and the BillNoRefunds string even when they are empty. A freshly generated
 * request id under StartLifeRefundsRequestId is added only when bufferCodeStartLife is non-empty.
 * Otherwise GetString for that key returns an empty string.
 */
namespace Albeno.Pos.ApiComponent
{
    internal class BacksOnInsertApiItemCollectionGenerator
    {
        internal BacksOnInsertApiItemCollection OnBacksRegular(bool profitApp, string bufferCodeStartLife, string billNoRefunds)
        {
            BacksOnInsertApiItemCollection collection = new BacksOnInsertApiItemCollection();
            collection.Add(BacksOnInsertApiType.ProfitApp, new BacksOnInsertApiItem(BacksOnInsertApiType.ProfitApp, profitApp));
            collection.Add(BacksOnInsertApiType.StartLife, new BacksOnInsertApiItem(BacksOnInsertApiType.StartLife, bufferCodeStartLife));
            collection.Add(BacksOnInsertApiType.BillNoRefunds, new BacksOnInsertApiItem(BacksOnInsertApiType.BillNoRefunds, billNoRefunds));

            if (!string.IsNullOrEmpty(bufferCodeStartLife))
            {
                collection.Add(BacksOnInsertApiType.StartLifeRefundsRequestId, new BacksOnInsertApiItem(BacksOnInsertApiType.StartLifeRefundsRequestId, new RequestIdStartLife().Generate()));
            }

            return collection;
        }
    }
}
