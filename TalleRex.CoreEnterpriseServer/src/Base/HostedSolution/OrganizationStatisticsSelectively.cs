/*
 * Holds per-organization counts as pairs of allocated and counted values for users, deleted users,
 * groups, devices, and O365 users and groups, plus a list of O365 offer quota values. Every
 * property is a plain settable value with no logic.
 */
using System.Collections.Generic;
using TalleRex.Core.Common;
using TalleRex.Core.Common.HostedSolution;

namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
    public class OrganizationStatisticsSelectively
    {
        public int AllocatedO365Users { get; set; }

        public int O365Users { get; set; }

        public int AllocatedO365Groups { get; set; }

        public int O365Groups { get; set; }

        public List<QuotaValueInfo> O365Offers { get; set; }

        public int AllocatedUsers { get; set; }

        public int CreatedUsers { get; set; }

        public int AllocatedDeletedUsers { get; set; }

        public int DeletedUsers { get; set; }

        public int CreatedGroups { get; set; }

        public int AllocatedGroups { get; set; }

        public int AllocatedDevices { get; set; }

        public int CreatedDevices { get; set; }
    }
}
