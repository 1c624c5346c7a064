namespace TalleRex.EnterpriseServer.Code.SharePointOnline.StorageMonitor
{
    /// <summary>
    /// One organization folded into a tenant row: the usage figures are the same for all of them.
    /// </summary>
    public class SharePointOnlineStorageOrganization
    {
        /// <summary>
        /// Compared with the selected organization when a run is scoped to one.
        /// </summary>
        public int OrgItemId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Compared with the run's packages when no single organization is selected.
        /// </summary>
        public int PackageId { get; set; }
    }
}
