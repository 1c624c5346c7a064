/*
 * Public-link data for a diagnostic bundle download, naming the bundle, the organization item and
 * who the link was issued to.
 */
namespace TalleRex.EnterpriseServer.Base.PublicLinks
{
    public class DiagnosticBundleDownloadLinkData
    {
        public int BundleId { get; set; }
        public int OrgItemId { get; set; }
        public string IssuedTo { get; set; }
    }
}
