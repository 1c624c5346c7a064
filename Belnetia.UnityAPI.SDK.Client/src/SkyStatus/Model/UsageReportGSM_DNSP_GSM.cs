/*
 * GSM-wide DNSP summary: license type and nullable expiry at both GSM and DNSP level, followed by
 * totals split into Full and Trial counts.
 */
using System;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class UsageReportGSM_DNSP_GSM
    {
        public string GSMConsoleName { get; set; }
        public string GSMLicenseType { get; set; }
        public DateTime? GSMExpiryDate { get; set; }
        public bool DNSPEnabled { get; set; }
        public string DNSPLicenseType { get; set; }
        public DateTime? DNSPExpiryDate { get; set; }
        /// <summary>
        /// Sites are counted in three groups: without DNSP, with a DNSP trial, and with full DNSP.
        /// </summary>
        public int TotalSitesWithoutDNSP { get; set; }
        public int TotalSitesWithDNSPTrial { get; set; }
        public int TotalSitesWithDNSPFull { get; set; }
        /// <summary>
        /// Device totals come in Proxy and Actual forms, and, like the agentless request and agent
        /// totals, each has a Full and a Trial int that reads 0 when not set.
        /// </summary>
        public int TotalDNSPDevicesProxyFull { get; set; }
        public int TotalDNSPDevicesProxyTrial { get; set; }
        public int TotalDNSPDevicesActualFull { get; set; }
        public int TotalDNSPDevicesActualTrial { get; set; }
        public int TotalDNSPAgentlessRequestsFull { get; set; }
        public int TotalDNSPAgentlessRequestsTrial { get; set; }
        public int TotalDNSPAgentsFull { get; set; }
        public int TotalDNSPAgentsTrial { get; set; }
    }
}
