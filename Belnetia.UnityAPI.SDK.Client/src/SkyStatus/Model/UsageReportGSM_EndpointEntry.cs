/*
 * One endpoint row in the endpoints report, linking a MachineId and its host names to a site
 * through SiteId and SiteKey.
 */
using System;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class UsageReportGSM_EndpointEntry
    {
        public string MachineId { get; set; }
        public string HostName { get; set; }
        public string SiteId { get; set; }
        public string SiteKey { get; set; }
        public string FriendlyHostName { get; set; }
        public DateTime? LastSeen { get; set; }
        public string DeviceType { get; set; }
        /// <summary>
        /// IsHidden, IsDeactivated and IsTrial default to false, while LastSeen and
        /// ActivationStatusTime stay null when not set.
        /// </summary>
        public bool IsHidden { get; set; }
        public bool IsDeactivated { get; set; }
        public bool IsTrial { get; set; }
        public DateTime? ActivationStatusTime { get; set; }
    }
}
