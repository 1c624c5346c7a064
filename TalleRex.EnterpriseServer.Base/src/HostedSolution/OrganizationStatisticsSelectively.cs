/*
 * Holds per-organization counts in two groups. The first covers Office 365 users, groups and
 * offers. The second covers users, deleted users, groups and devices. Most counts come as an
 * allocated figure beside an actual one.
 */
using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Packages;

namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    /// <summary>
    /// Selective organization statistics.
    /// </summary>
    public class OrganizationStatisticsSelectively
    {
        #region Office 365
        public int AllocatedO365Users { get; set; }
        public int O365Users { get; set; }
        public int AllocatedO365Groups { get; set; }
        public int O365Groups { get; set; }
        /// <summary>
        /// Unlike the int counts, this list has no initializer, so it stays null until a caller
        /// assigns it.
        /// </summary>
        public List<QuotaValueInfo> O365Offers { get; set; }
        #endregion

        #region User and Domain Statistics
        public int AllocatedUsers { get; set; }
        public int CreatedUsers { get; set; }
        public int AllocatedDeletedUsers { get; set; }
        public int DeletedUsers { get; set; }
        public int CreatedGroups { get; set; }
        public int AllocatedGroups { get; set; }
        public int AllocatedDevices { get; set; }
        public int CreatedDevices { get; set; }
        #endregion
    }
}
