/*
 * One device's row in the organization missing-updates report, naming the customer, organization
 * and device and giving a count per update category. The DisplayName attributes supply the column
 * captions.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.MissingUpdatesReport
{
    public class OrganizationMissingUpdatesInfo
    {
        [global::System.ComponentModel.DisplayName("Customer Name")]
        public string CustomerName { get; set; }

        [global::System.ComponentModel.DisplayName("Organization Name")]
        public string OrganizationName { get; set; }

        [global::System.ComponentModel.DisplayName("Device Name")]
        public string DeviceName { get; set; }

        [global::System.ComponentModel.DisplayName("UpTime")]
        public string UpTime { get; set; }

        /// <summary>
        /// The nine counts mirror the nine category lists of DeviceInfo_Updates, from
        /// CriticalUpdates to Updates; FailedUpdates has no column. They are plain ints set by
        /// callers, so unset counts read as zero.
        /// </summary>
        [global::System.ComponentModel.DisplayName("Critical Updates")]
        public int CriticalUpdatesCount { get; set; }

        [global::System.ComponentModel.DisplayName("Definition Updates")]
        public int DefinitionUpdatesCount { get; set; }

        [global::System.ComponentModel.DisplayName("Drivers")]
        public int DriversCount { get; set; }

        [global::System.ComponentModel.DisplayName("Feature Packs")]
        public int FeaturePacksCount { get; set; }

        [global::System.ComponentModel.DisplayName("Security Updates")]
        public int SecurityUpdatesCount { get; set; }

        [global::System.ComponentModel.DisplayName("Service Packs")]
        public int ServicePacksCount { get; set; }

        [global::System.ComponentModel.DisplayName("Tools")]
        public int ToolsCount { get; set; }

        [global::System.ComponentModel.DisplayName("Update Rollups")]
        public int UpdateRollupsCount { get; set; }

        [global::System.ComponentModel.DisplayName("Updates")]
        public int UpdatesCount { get; set; }
    }
}
