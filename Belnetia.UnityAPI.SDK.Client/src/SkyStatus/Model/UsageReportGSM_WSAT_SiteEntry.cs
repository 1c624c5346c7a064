/*
 * One site row in the WSAT sites report: site identity, license and state, then the site's WSAT
 * license and user total.
 */
using System;

namespace Belnetia.UnityAPI.SDK.Client.SkyStatus.Model
{
    public class UsageReportGSM_WSAT_SiteEntry
    {
        public string SiteId { get; set; }
        public string SiteKey { get; set; }
        public string SiteName { get; set; }
        public string SiteLicenseType { get; set; }
        public DateTime? SiteExpiryDate { get; set; }
        public string SiteState { get; set; }
        public DateTime? SiteStateChangedDate { get; set; }
        /// <summary>
        /// WSATEnabled reads false and TotalWSATUsers reads 0 when not set, while WSATExpiryDate
        /// stays null; the user total is a single number, not split into trial and full as in
        /// UsageReportGSM_WSAT_GSM.
        /// </summary>
        public bool WSATEnabled { get; set; }
        public string WSATLicenseType { get; set; }
        public DateTime? WSATExpiryDate { get; set; }
        public int TotalWSATUsers { get; set; }
    }
}
