/*
 * One site row in the plain sites report, with license, state and a single TotalEndpoints count;
 * ExpiryDate and SiteStateChangedDate can be null.
 */
using System;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class UsageReportGSM_SiteEntry
    {
        public string SiteId { get; set; }
        public string SiteKey { get; set; }
        public string SiteName { get; set; }
        public string LicenseType { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public string SiteState { get; set; }
        public DateTime? SiteStateChangedDate { get; set; }
        public int TotalEndpoints { get; set; }
    }
}
