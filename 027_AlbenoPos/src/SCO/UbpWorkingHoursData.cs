namespace Albeno.Pos.SCO
{
    /// <summary>
    /// Ubp working hours become data
    /// </summary>
    class UbpWorkingHoursData
    {
        /// <summary>
        /// default
        /// </summary>
        UbpWorkingHoursStatus ubpWorkingHoursStatus = UbpWorkingHoursStatus.Closed;
        /// <summary>
        /// string configuration hours
        /// </summary>
        string configuration = "22:00-07:00";

        /// <summary>
        /// default construcotr
        /// </summary>
        internal UbpWorkingHoursData()
        {
            System.DateTime dateReference = UBP.GetDateTimeFromServerWorkingHour();
            ubpWorkingHoursStatus = UbpWorkingHours.GetUbpWorkingHoursStatus(configuration, dateReference);
        }

        /// <summary>
        /// get status of ubp operation
        /// </summary>
        public UbpWorkingHoursStatus UbpWorkingHoursStatus
        {
            get
            {
                return ubpWorkingHoursStatus;
            }
        }
        /// <summary>
        /// get configration of working hours of ubp
        /// </summary>
        public string Configuration
        {
            get
            {
                return configuration;
            }
        }
    }
}
