/*
 * Answers two SuperCard settings: whether the new card model is active and whether the SuperCard
 * report is enabled. Each answer is cached in a static field for the rest of the process. It is
 * read from the point's static items on the first call with a host and then reused, whichever host
 * asks later. Calling with a null host clears that cached answer, so the next call reads the
 * settings again.
 */
using System;
using System.Text;
using Albeno.Pos.Hosts;
using Albeno.Pos.SCO;

namespace Albeno.Pos.LoyaltyWeb
{
    sealed class LoyaltySuperCardConfiguration
    {
        /// <summary>
        /// Static and shared by all hosts. The default value, Null (0), means the setting has not
        /// been read yet.
        /// </summary>
        private static ActiveModelSuperCardStatus activeStatus;
        private static SuperCardReportStatus reportStatus;

        internal static bool LoyaltyCardActivateNewModel(Host host)
        {
            if (host == null)
            {
                activeStatus = ActiveModelSuperCardStatus.Null;
                return false;
            }

            // New needs both a configured date on or before today and a service version above 100;
            // a version of 100 stays Old even after the date. Any failure while reading or
            // converting the settings also gives Old.
            if (activeStatus == ActiveModelSuperCardStatus.Null)
            {
                try
                {
                    string datumus_str = host.User.Point.StaticItems.GetString(StaticItemType.LoyaltyCardActivateNewModel);
                    int superCardServiceVersion = host.User.Point.StaticItems.GetInteger(StaticItemType.SuperCardServiceVersion);
                    DateTime datumus = Converter.Convert2DatumStringParameter(datumus_str);
                    activeStatus = ActiveModelSuperCardStatus.Old;
                    if (datumus <= Converter.Convert2DatumShort(DateTime.Now) && superCardServiceVersion > 100)
                        activeStatus = ActiveModelSuperCardStatus.New;
                }
                catch
                {
                    activeStatus = ActiveModelSuperCardStatus.Old;
                }
                
                // Logged only when the value is recomputed, not on calls that use the cached
                // value.
                OnLogger.OnDebugLog("LoyaltySuperCardConfiguration, checking configuration for LoyaltyCardActivateNewModel >> activeStatus = " + activeStatus); 
            }
            return activeStatus == ActiveModelSuperCardStatus.New;
        }

        internal static bool SuperCardReportModel(Host host)
        {
            if (host == null)
            {
                reportStatus = SuperCardReportStatus.Null;
                return false;
            }
            // Here the configured date switches the report off: once the date is today or earlier
            // the report is disabled. A missing or unconvertible date keeps it enabled.
            if (reportStatus == SuperCardReportStatus.Null)
            {
                try
                {
                    string datumus_str = host.User.Point.StaticItems.GetString(StaticItemType.DisableSuperCardReport);
                    DateTime datumus = Converter.Convert2DatumStringParameter(datumus_str);
                    reportStatus = SuperCardReportStatus.Enable;
                    if (datumus <= Converter.Convert2DatumShort(DateTime.Now))
                        reportStatus = SuperCardReportStatus.Disable;
                }
                catch
                {
                    reportStatus = SuperCardReportStatus.Enable;
                }
                            
                OnLogger.OnDebugLog("LoyaltySuperCardConfiguration, checking configuration for SuperCardReportModel >> SuperCardReportStatus = " + reportStatus); 
            }
            return reportStatus == SuperCardReportStatus.Enable;
        }

        private enum ActiveModelSuperCardStatus
        {
            Null = 0,
            New = 1,
            Old = 2
        }

        private enum SuperCardReportStatus
        {
            Null = 0,
            Disable = 1,
            Enable = 2
        }
    }
}
