namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Builds daily statistics from an adapter; CloseDayCommand receives one from the factory.
    /// </summary>
    interface IDailyStatisticsConverter
    {
        IDailyStatistics Convert(ITransactionParametersAdapter adapter);
    }
}
