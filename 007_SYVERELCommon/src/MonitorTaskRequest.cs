/*
 * Holds a list of tasks, each with an Id, a TaskType and an extra string, together with a key and
 * IV pair and a signature.
 */
using System.Collections.Generic;

namespace SYVEREL.Common
{
    public class MonitorTaskRequest
    {
        /// <summary>
        /// Stays null when unset; no empty list is created.
        /// </summary>
        public List<Task> Tasks { get; set; }
        public KeyIV Key { get; set; }
        public string Signature { get; set; }

        public class Task
        {
            public long Id { get; set; }
            public TaskType RequestData { get; set; }
            public string AdditionalData { get; set; }
        }

        public class KeyIV
        {
            public string Key { get; set; }
            public string IV { get; set; }
        }

    }
}
