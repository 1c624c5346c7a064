/*
 * Collects the per-user MFA rows together with summary totals for monitored, excluded, MFA-enabled
 * and non-compliant users.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.EmsComplianceReport
{
    public class EMSReportUsersMFAReportData
    {
        public EMSReportUsersMFAReportData()
        {
            UsersData = new List<EMSReportUserMFAData>();
            NumberOfUsersAtMonitoredLocations = 0;
            NumberOfExcludedUsersFromMFAMonitoring = 0;
            NumberOfUsersWithMFAEnabled = 0;
        }

        public List<EMSReportUserMFAData> UsersData { get; set; }
        /// <summary>
        /// Counts the list live and returns 0 if UsersData has been set to null.
        /// </summary>
        public int UsersDataCount => UsersData?.Count ?? 0;
        public int NumberOfUsersAtMonitoredLocations { get; set; }
        public int NumberOfExcludedUsersFromMFAMonitoring { get; set; }
        public int NumberOfUsersWithMFAEnabled { get; set; }
        /// <summary>
        /// Unlike the other totals, this one is not set in the constructor and keeps the int
        /// default of 0.
        /// </summary>
        public int NumberOfUsersWithNonCompliantMfa { get; set; }
    }
}
