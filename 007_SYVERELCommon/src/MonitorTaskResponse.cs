/*
 * Lists tasks by Id, TaskType and extra string, with the same Task shape as MonitorTaskRequest but
 * separate types.
 */
using System.Collections.Generic;

namespace SYVEREL.Common
{
    public class MonitorTaskResponse
    {
        public List<Task> Tasks { get; set; }

        public class Task
        {
            public long Id { get; set; }
            public TaskType RequestData { get; set; }
            public string AdditionalData { get; set; }
        }
    }
}
