/*
 * Defines small payload classes for monitor tasks: an outcome flag and message, a date range,
 * invoice ids with a new Uid, and three scheduling tasks of identical shape.
 */
using System;

namespace SYVEREL.Common
{

    public class TaskOutcome
    {
        public bool Finished { get; set; }
        public string Message { get; set; }
    }


    public class LogFilterTask
    {
        public DateTime? DatumOd { get; set; }
        public DateTime? DatumDo { get; set; }
    }

    public class RepairInvoiceTask
    {
        public System.Collections.Generic.List<long> Ids { get; set; }
        public string NewUid { get; set; }
    }

    public class RestartTask
    {
        /// <summary>
        /// Moment, Immediately and Cancel are independent, and nothing here stops more than one
        /// being set at once.
        /// </summary>
        public DateTime? Moment { get; set; }
        public bool Immediately { get; set; }
        public bool Cancel { get; set; }
    }

    public class RestartComputerTask
    {
        public DateTime? Moment { get; set; }
        public bool Immediately { get; set; }
        public bool Cancel { get; set; }
    }

    public class ClockSynchronizationTask
    {
        public DateTime? Moment { get; set; }
        public bool Immediately { get; set; }
        public bool Cancel { get; set; }
    }
}
