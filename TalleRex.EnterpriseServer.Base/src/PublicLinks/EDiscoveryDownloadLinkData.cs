/*
 * Public-link data identifying an eDiscovery download by organization item, account and archive
 * ids.
 */
namespace TalleRex.EnterpriseServer.Base.PublicLinks
{
    public class EDiscoveryDownloadLinkData
    {
        public int OrgItemId { get; set; }
        public int AccountId { get; set; }
        public int ArchiveId { get; set; }
    }
}
