using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// A user profile found loaded on a device.
    /// </summary>
    public class DeviceLoadedUserInfo
    {
        public int DeviceId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public DateTime? DetectedUtc { get; set; }
        public DateTime? LastNonSystemUserLogonUtc { get; set; }
        // The local user as WindowsAgentController.ToLoadedUserInfo (.38) describes it: full name, SAM name, SID and
        // whether it is a cloud (Azure AD / Microsoft) account or an organization user.
        public string Email { get; set; }
        public string UserName { get; set; }
        public string Sid { get; set; }
        public bool IsAzureAd { get; set; }
        public bool IsDeletedOrgUser { get; set; }
        public bool IsOrgUser { get; set; }
    }
}
