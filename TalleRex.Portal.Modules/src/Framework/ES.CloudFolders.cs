using TalleRex.EnterpriseServer.Client;

namespace TalleRex.Portal
{
    /// <summary>The proxy of the cloud folders' grids (the enterprise server's esCynedexCloudFolders service).</summary>
    public partial class ES
    {
        public esCynedexCloudFolders CloudFolders => Get<esCynedexCloudFolders>();
    }
}
