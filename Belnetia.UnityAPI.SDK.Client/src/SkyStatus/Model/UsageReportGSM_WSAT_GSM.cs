/*
 * GSM-wide WSAT summary: license type and nullable expiry at both GSM and WSAT level, followed by
 * site and user totals.
 */
using System;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class UsageReportGSM_WSAT_GSM
    {
        public string GSMConsoleName { get; set; }
        public string GSMLicenseType { get; set; }
        public DateTime? GSMExpiryDate { get; set; }
        public bool WSATEnabled { get; set; }
        public string WSATLicenseType { get; set; }
        public DateTime? WSATExpiryDate { get; set; }
        /// <summary>
        /// Sites are counted in three groups, without WSAT, with a WSAT trial and with full WSAT,
        /// while users are split into trial and full totals only.
        /// </summary>
        public int TotalSitesWithoutWSAT { get; set; }
        public int TotalSitesWithWSATTrial { get; set; }
        public int TotalSitesWithWSATFull { get; set; }
        public int TotalWSATTrialUsers { get; set; }
        public int TotalWSATFullUsers { get; set; }
    }
}
