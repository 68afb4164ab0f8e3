/*
 * Times an input prompt between OnStart and OnStop. When the span reaches a configured number of
 * seconds, it debug-logs the span and stores it through Host.InsertInputTimeSpan. Connection and
 * user details are copied from the host once, in the constructor, and OnReset clears both
 * timestamps.
 */
using System;
using Albeno.Pos.Hosts;

namespace Albeno.Pos.UI.Controls
{
    class PromptSpan : IPromptSpan
    {
        private string procedura = "sp_InsertInputTimeSpan";
        private DateTime start;
        private DateTime stop;
        private int user;
        private int brKasa;
        private long fkOrgJed;
        private string connectionString;
        private double thresholdSeconds;

        internal PromptSpan(Host host)
        {
            connectionString = host.ConnectionString;
            user = host.User.Ptr;
            brKasa = host.PosNumber;
            fkOrgJed = host.User.Point.Sector.Ptr;
            // The threshold comes from an integer static item: with 3, spans shorter than 3
            // seconds are ignored, and with 0, every timed span is stored.
            thresholdSeconds = (host.User.Point.StaticItems.GetInteger(StaticItemType.EnablePromptSpanLog));
            OnReset();
        }

        public void OnStart()
        {
            start = DateTime.Now;
        }

        public void OnStop(string buffer)
        {
            stop = DateTime.Now;
            // OnStop without an earlier OnStart, or after OnReset, finds start still at MinValue
            // and stores nothing. A successful stop doesn't reset start.
            if (start == DateTime.MinValue)
            {
                return;
            }

            double inputSeconds = (stop - start).TotalSeconds;

            if (inputSeconds < thresholdSeconds)
            {
                return;
            }

            Logger.Log.DebugFormat("Reading QR buffer input in seconds: [{0}], buffer: [{1}], start: [{2}], stop: [{3}]",
                inputSeconds, buffer, start, stop);

            Errors errors = Host.InsertInputTimeSpan(buffer, start, stop, PromptSpanLogType.PromptEanCode,
                user, connectionString, fkOrgJed, brKasa);

            // A failed insert is only debug-logged and isn't raised to the caller.
            if (errors != null)
            {
                Logger.Log.DebugFormat("Reading QR buffer input log ERROR: {0}",
                errors.Message);
            }
        }

        public void OnReset()
        {
            start = DateTime.MinValue;
            stop = DateTime.MinValue;
        }
    }
}
