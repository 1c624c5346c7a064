using System;

namespace TalleRex.EnterpriseServer.Base.WindowsAgent
{
    /// <summary>
    /// One device's row of the Windows Update dashboard (DeviceUpdateDiagnosticsResult.Items): the device, its OS and
    /// last update, and the feature/quality statuses WindowsAgentController's dashboard works out for it.
    /// </summary>
    [Serializable]
    public class DeviceUpdateDiagnostic
    {
        public int DeviceId { get; set; }
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string OrganizationName { get; set; }
        public int? OrgItemId { get; set; }
        public DateTime LastHeartbeat { get; set; }
        public bool Online { get; set; }
        public string OsCaption { get; set; }
        public string OsBuildNumber { get; set; }
        public string OsDisplayVersion { get; set; }
        public DateTime? DateOfLastWindowsUpdate { get; set; }
        public WindowsUpdateDashboardStatus? DashboardFeatureStatus { get; set; }
        public WindowsUpdateDashboardStatus? DashboardQualityStatus { get; set; }
    }
}
