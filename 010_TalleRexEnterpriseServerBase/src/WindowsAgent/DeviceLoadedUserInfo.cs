using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// A user profile found loaded on a device. Written from its callers.
    /// </summary>
    public class DeviceLoadedUserInfo
    {
        public int DeviceId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public DateTime? DetectedUtc { get; set; }
        public DateTime? LastNonSystemUserLogonUtc { get; set; }
    }
}
