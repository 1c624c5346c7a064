/*
 * Holds one row of a missing-updates summary: customer, organization and device names plus a count
 * for each update category. The nine counts line up by name with the nine lists of
 * DeviceReportUpdates, one int each. Since ints default to 0, a category that is never set reads
 * as zero.
 */
namespace TalleRex.CoreEnterpriseServer.Base.WindowsAgent.MissingUpdatesReport
{
    public class OrganizationMissingUpdatesInfo
    {
        /// <summary>
        /// Empty constructor; the names stay null and the counts stay 0 until they are assigned.
        /// </summary>
        public OrganizationMissingUpdatesInfo()
        {
        }

        [System.ComponentModel.DisplayName("Customer Name")]
        public string CustomerName { get; set; }

        [System.ComponentModel.DisplayName("Organization Name")]
        public string OrganizationName { get; set; }

        [System.ComponentModel.DisplayName("Device Name")]
        public string DeviceName { get; set; }

        [System.ComponentModel.DisplayName("Critical Updates")]
        public int CriticalUpdatesCount { get; set; }

        [System.ComponentModel.DisplayName("Definition Updates")]
        public int DefinitionUpdatesCount { get; set; }

        /// <summary>
        /// Counts driver updates, matching DeviceReportUpdates.Drivers, and not the signed-driver
        /// array of DeviceReportDrivers.
        /// </summary>
        [System.ComponentModel.DisplayName("Drivers")]
        public int DriversCount { get; set; }

        [System.ComponentModel.DisplayName("Feature Packs")]
        public int FeaturePacksCount { get; set; }

        [System.ComponentModel.DisplayName("Security Updates")]
        public int SecurityUpdatesCount { get; set; }

        [System.ComponentModel.DisplayName("Service Packs")]
        public int ServicePacksCount { get; set; }

        [System.ComponentModel.DisplayName("Tools")]
        public int ToolsCount { get; set; }

        [System.ComponentModel.DisplayName("Update Rollups")]
        public int UpdateRollupsCount { get; set; }

        [System.ComponentModel.DisplayName("Updates")]
        public int UpdatesCount { get; set; }
    }
}
