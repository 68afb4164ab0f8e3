namespace Albeno.HypercomAsseco
{
    /// <summary>
    /// Reports whether daily statistics show any turnover; given to CloseDayCommand.
    /// </summary>
    interface IDailyStatisticsValidator
    {
        bool HasTurnover(IDailyStatistics statistics);
    }
}
