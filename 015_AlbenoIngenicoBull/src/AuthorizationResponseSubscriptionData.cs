using System;

namespace Albeno.IngenicoBull
{
    /// <summary>
    /// Defines the Authorization Response Subscription Data.
    /// </summary>
    public class AuthorizationResponseSubscriptionData
    {
        /// <summary>
        /// Defaults are kept when the buffer has fewer than three parts.
        /// </summary>
        public AuthorizationResponseSubscriptionData()
        {
            SubscriptionId = string.Empty;

            RemainingValue = 0;

            ExpirationDate = DateTime.MinValue;
        }

        /// <summary>
        /// Property for Subscription Id
        /// </summary>
        public string SubscriptionId { get; set; } 

        /// <summary>
        /// Property for Remaining Value
        /// </summary>
        public decimal RemainingValue { get; set; } 

        /// <summary>
        /// Property for Expiration Date
        /// </summary>
        public DateTime ExpirationDate { get; set; } 
       
    }

    #region Private classes

    /// <summary>
    /// DataConvertManager providing static generic methods  for converting strings to some types of data
    /// </summary>
    public class DataConvertManager
    {
        /// <summary>
        /// Converting to Datetime
        /// </summary>
        public static DateTime ToDateTime(string buff)
        {
            // Expects a compact year-month-day form; "20251231" gives 31 Dec 2025, and input that
            // is short, malformed or invalid gives MinValue.
            try
            {
                return new DateTime(int.Parse(buff.Substring(0, 4)), int.Parse(buff.Substring(4, 2)),
                                    int.Parse(buff.Substring(6, 2)));
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Converting to decimal.
        /// </summary>
        public static decimal ToDecimal(string buff)
        {

            // Treats the text as hundredths; "1250" gives 12.50, while zero, negative or
            // non-numeric text gives 0.
            var remaningValue = (decimal)0;
            try
            {
                var rValue = int.Parse(buff);
                if (rValue > 0)
                    remaningValue = rValue / (decimal)100;
            }
            catch
            {
                remaningValue = 0;
            }

            return remaningValue;        

        }
    

    }

    /// <summary>
    /// Manager class for converting data string representation of  <see cref="AuthorizationResponseSubscriptionData"/> object.
    /// </summary>
    public class AuthorizationResponseSubscriptionDataManager 
    {
        private readonly string buffer; //buffer formatet: "SubscriptionId;RemainingValue;Expiration"
        private char[] separator = new[] { ';' };

        /// <summary>
        /// initializes a new instance of the <see cref="AuthorizationResponseSubscriptionDataManager"/> class.
        /// </summary>
        public AuthorizationResponseSubscriptionDataManager(string buffer)
        {
            this.buffer = buffer;
            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("AuthorizationResponseSubscriptionDataManager, buffer passed to contructor: {0}", buffer);
        }

        /// <summary>
        /// Getting <see cref="AuthorizationResponseSubscriptionData"/> object.
        /// </summary>
        public AuthorizationResponseSubscriptionData GetAuthorizationResponseSubscriptionData()
        {
            var responseSubscriptionData = new AuthorizationResponseSubscriptionData();
            // With an empty buffer there is a single empty part, so only SubscriptionId is set,
            // and it is set to empty.
            var arrayData = buffer.Split(separator);

            var counter = 0;
            foreach (var data in arrayData)
            {
                counter++;
                // Only the first three parts are read and anything after them is ignored, which
                // makes the modulo checks match positions 1 to 3.
                if (counter>3)
                {
                    break;
                }
                if(counter%3==1)
                {
                    responseSubscriptionData.SubscriptionId = data; //"SubscriptionId"
                    
                }

                if (counter % 3 == 2)
                {
                    responseSubscriptionData.RemainingValue = DataConvertManager.ToDecimal(data); //"RemainingValue)"
                    
                }

                if(counter %3==0)
                {
                    responseSubscriptionData.ExpirationDate = DataConvertManager.ToDateTime(data); // "Expiration"
                }
            }

            if (Logger.Log.IsInfoEnabled)
                Logger.Log.InfoFormat("GetAuthorizationResponseSubscriptionData result , SubscriptionId: {0}, RemainingValue: {1}, ExpirationDate: {2}",
                                                      responseSubscriptionData.SubscriptionId,
                                                      responseSubscriptionData.RemainingValue,
                                                      responseSubscriptionData.ExpirationDate
                    );
            return responseSubscriptionData;

        }
    }
    #endregion
}
