using System.Collections.Generic;
using TalleRex.EnterpriseServer.Base.Packages;
using TalleRex.EnterpriseServer.Base.Users;

namespace TalleRex.EnterpriseServer.Code.Packages.Reports
{
    /// <summary>One customer of the add-on changes report, with the spaces whose add-ons have history.</summary>
    public class CheckSpaceAddonsChangesReportData
    {
        public UserInfo Customer { get; set; }
        public List<CheckSpaceAddonsChangesReportDataPackageItem> PackageItems { get; set; }
    }

    /// <summary>One space of a customer and the history of each of its add-ons.</summary>
    public class CheckSpaceAddonsChangesReportDataPackageItem
    {
        public PackageInfo Package { get; set; }
        public List<CheckSpaceAddonsChangesReportAddonHistory> AddonsHistory { get; set; }
    }

    /// <summary>One add-on of a space: its latest stored state and all its history entries.</summary>
    public class CheckSpaceAddonsChangesReportAddonHistory
    {
        public int PackageAddonId { get; set; }
        public PackageAddonHistory AddonOldData { get; set; }
        public List<PackageAddonHistory> AddonChangesHistory { get; set; }
    }
}
