/*
 * One site row in the DNSP sites report: the site's identity, license and state come first, then
 * its DNSP license and usage totals.
 */
using System;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class UsageReportGSM_DNSP_SiteEntry
    {
        public string SiteId { get; set; }
        public string SiteKey { get; set; }
        public string SiteName { get; set; }
        public string SiteLicenseType { get; set; }
        public DateTime? SiteExpiryDate { get; set; }
        public string SiteState { get; set; }
        public DateTime? SiteStateChangedDate { get; set; }
        /// <summary>
        /// Unlike UsageReportGSM_DNSP_GSM, the DNSP totals here are single numbers rather than Full
        /// and Trial pairs; DNSPEnabled reads false when not set.
        /// </summary>
        public bool DNSPEnabled { get; set; }
        public string DNSPLicenseType { get; set; }
        public DateTime? DNSPExpiryDate { get; set; }
        public int TotalDNSPDevicesProxy { get; set; }
        public int TotalDNSPDevicesActual { get; set; }
        public int TotalDNSPAgentlessRequests { get; set; }
        public int TotalDNSPAgents { get; set; }
    }
}
