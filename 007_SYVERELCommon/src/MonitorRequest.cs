/*
 * Holds a monitor request as two strings plus a nested Key and IV pair type, the same shape as
 * ActivationRequest but a separate type.
 */
namespace SYVEREL.Common
{
    public class MonitorRequest
    {
        public string Request { get; set; }
        public string Data { get; set; }

        public class KeyValue
        {
            public string Key { get; set; }
            public string IV { get; set; }
        }
    }
}
