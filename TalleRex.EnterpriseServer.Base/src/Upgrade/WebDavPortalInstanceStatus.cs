namespace TalleRex.EnterpriseServer.Base.Upgrade
{
    /// <summary>
    /// What a WebDAV portal instance answers on its "status" endpoint (TalleRex.EnterpriseServer.Code's WebDavPortalInstanceClient.GetStatus):
    /// the version it runs, which the upgrade compares before and after.
    /// </summary>
    public class WebDavPortalInstanceStatus
    {
        public string Version { get; set; }

        /// <summary>Free space left on the instance's disk, in percent; null when it does not tell.</summary>
        public int? FreeSpacePercents { get; set; }
    }
}
