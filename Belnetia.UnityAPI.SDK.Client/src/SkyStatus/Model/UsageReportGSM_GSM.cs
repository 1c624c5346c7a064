/*
 * Summary for the plain GSM usage report: license type, a nullable expiry, and site and endpoint
 * totals counted separately for trial and non-trial.
 */
using System;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class UsageReportGSM_GSM
    {
        public string GSMConsoleName { get; set; }
        public string LicenseType { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public int TotalSitesWithoutTrial { get; set; }
        public int TotalEndpointsWithoutTrial { get; set; }
        public int TotalTrialSites { get; set; }
        public int TotalTrialEndpoints { get; set; }
    }
}
