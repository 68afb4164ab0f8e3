using System;


namespace Albeno.Pos.SCO
{
    /// <summary>
    /// UBP Working hours check
    /// </summary>
    class UbpWorkingHours
    {


        /// <summary>
        /// Get the UBP working state
        /// check on configuration (who and how with date reference, always return "Open" if configuration no data)
        /// </summary>
        /// <param name="configuration">configuration string 05:00-01:00, 01:00-06:00 </param>
        /// <param name="dateTimeReference">date reference "Date Time".now</param>
        /// <returns>enum value</returns>
        internal static UbpWorkingHoursStatus GetUbpWorkingHoursStatus(string configuration, DateTime dateTimeReference)
        {

            ConfigurationToHourMinuteParser configurationToHourMinuteParser = new ConfigurationToHourMinuteParser(configuration);

            //default refercence working hour open up
            DateTime dateTimeReference_       = dateTimeReference;
            DateTime dateTimeWorkingHour_From = dateTimeReference;
            DateTime dateTimeWorkingHour_Util = dateTimeReference;
            //time portions as referece from and util working hours
            TimeSpan timeSpanFrom = new TimeSpan(configurationToHourMinuteParser.ConfigurationFrom_Hour, configurationToHourMinuteParser.ConfigurationFrom_Minute, 0);
            TimeSpan timeSpanUtil = new TimeSpan(configurationToHourMinuteParser.ConfigurationUntil_Hour, configurationToHourMinuteParser.ConfigurationUntil_Minute, 0);

            //is configuration has something as a valid data, check this more depedly
            if (timeSpanFrom.Hours + timeSpanFrom.Minutes + timeSpanUtil.Hours + timeSpanUtil.Minutes > 0)
            {
                //is time is not valid or for sure not is same day so check for a next day by add value on util times
                if (timeSpanUtil < timeSpanFrom)
                {
                    dateTimeWorkingHour_Util = dateTimeReference_.AddDays(1);
                    dateTimeWorkingHour_Util = dateTimeWorkingHour_Util.Date + timeSpanUtil;
                    dateTimeWorkingHour_From = dateTimeReference_.Date + timeSpanFrom;
                    //reference after midnight belongs to the block started the day before
                    if (dateTimeReference_.TimeOfDay < timeSpanUtil)
                    {
                        dateTimeWorkingHour_Util = dateTimeWorkingHour_Util.AddDays(-1);
                        dateTimeWorkingHour_From = dateTimeWorkingHour_From.AddDays(-1);
                    }
                }
                //is values ok move on only date values
                else
                {
                    dateTimeWorkingHour_Util = dateTimeReference_.Date + timeSpanUtil;
                    dateTimeWorkingHour_From = dateTimeReference_.Date + timeSpanFrom;
                }
                //check - is block in working hours
                if (dateTimeWorkingHour_From < dateTimeReference_ && dateTimeReference_ < dateTimeWorkingHour_Util)
                {
                    return UbpWorkingHoursStatus.Closed;
                }
            }
            else
            {
                //setup on working hours is null so no working time
                return UbpWorkingHoursStatus.Open;
            }
            return UbpWorkingHoursStatus.Open;
        }
    }


    /// <summary>
    /// local parser for sending configuration string
    /// </summary>
    class ConfigurationToHourMinuteParser
    {
        int configurationFrom_Hour;
        int configurationFrom_Minute;
        int configurationUntil_Hour;
        int configurationUntil_Minute;

        /// <summary>
        /// build it with the configuration string
        /// </summary>
        /// <param name="configuration">configuration string</param>
        internal ConfigurationToHourMinuteParser(string configuration)
        {
            string from = configuration.Split('-')[0];
            string until = configuration.Split('-')[1];

            configurationFrom_Hour = Converter.Convert2Int(from.Split(':')[0]);
            configurationFrom_Minute = Converter.Convert2Int(from.Split(':')[1]);

            configurationUntil_Hour = Converter.Convert2Int(until.Split(':')[0]);
            configurationUntil_Minute = Converter.Convert2Int(until.Split(':')[1]);
        }

        #region get
        
        internal int ConfigurationFrom_Hour
        {
            get { return configurationFrom_Hour; }
        }
        
        internal int ConfigurationFrom_Minute
        {
            get { return configurationFrom_Minute; }
        }
        
        internal int ConfigurationUntil_Hour
        {
            get { return configurationUntil_Hour; }
        }
        
        internal int ConfigurationUntil_Minute
        {
            get { return configurationUntil_Minute; }
        }
        #endregion
    }
}
