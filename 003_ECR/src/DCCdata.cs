using System;

namespace ECR
{
    /// <summary>
    /// Currency-conversion details returned by the terminal, all kept as raw strings.
    /// </summary>
    public class DCCData
    {
        public String dccNumber;
        /*!< Provider Number */
        public String dccProvider;
        /*!< Provider Name */
        public String dccCurrency;
        /*!< Currency Name(Str) */
        public String dccExchangeRate;
        /*!< Exchange Rate */
        public String dccExchangeRateDate;
        /*!< Exchange Rate Date */
        public String dccMarkUpPercent;
        /*!< Markup Percent */
        public String dccAmount;
        /*!< Amount in Currency Code*/
        public String dccDisclaimer;
        /*!< Disclaimer Message */
    }
}
