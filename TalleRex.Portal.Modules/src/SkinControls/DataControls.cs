/*
 * A breadcrumb key contract, the numbered list of portal sections, and an event delegate whose
 * arguments are a sender and a CommandEventArgs.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

using TalleRex.EnterpriseServer;
using System.Web.UI.HtmlControls;

namespace TalleRex.Portal.SkinControls
{
    public interface IUserSpaceBreadcrumb
    {
        string PAGE_NANE_KEY { get; set; }
    }

    /// <summary>
    /// Sections run from 0 to 14 without gaps, so DiskSpaceDashboard is the default value.
    /// </summary>
    public enum TalleRexSections
    {
        DiskSpaceDashboard = 0,
        BandwidthDashboard = 1,
        AzureDashboard = 2,
        VeeamDashboard = 3,
        ReceivablesDashboard = 4,
        CloudFoldersDashboard = 5,
        ChocoFeeds = 6,
        RDSServers = 7,
        RDSUsers = 8,
        Devices = 9,
        StorageSpaces = 10,
        StorageVolumes = 11,
        IPAddresses = 12,
        EmailRoutes = 13,
        VirtualNetworks = 14
    }
    public delegate void CynedexDataEventHandler(object s, CommandEventArgs e);
}
