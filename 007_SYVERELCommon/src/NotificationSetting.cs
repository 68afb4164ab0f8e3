using System;

namespace SYVEREL.Common
{
    /// <summary>
    /// One named on or off setting, identified by a 64-bit Id.
    /// </summary>
    public class NotificationSetting
    {
        public Int64 Id { get; set; }
        public string Name { get; set; }
        public Boolean Setting { get; set; }
    }
}
