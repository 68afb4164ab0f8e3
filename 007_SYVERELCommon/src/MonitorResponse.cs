/*
 * Carries a monitor reply as Tasks, Data and Signature strings.
 */
namespace SYVEREL.Common
{
    public class MonitorResponse
    {
        public string Tasks { get; set; }
        public string Data { get; set; }
        public string Signature { get; set; }
    }
}
