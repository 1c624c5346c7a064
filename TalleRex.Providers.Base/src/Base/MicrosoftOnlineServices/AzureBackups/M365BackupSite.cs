// One SharePoint site known to the tenant.

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureBackups
{
    /// <summary>
    /// One SharePoint site, identified by SiteId.
    /// </summary>
    public class M365BackupSite
    {
        public string SiteId { get; set; }
        public string DisplayName { get; set; }
        public string Url { get; set; }
    }
}
