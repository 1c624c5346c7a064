using System.Data;

namespace TalleRex.Portal
{
    public partial class PackagesHelper
    {
        /// <summary>The selected user's own hosting spaces (the enterprise server's raw table of them), asked once a request.</summary>
        public DataSet GetCachedMyPackages()
        {
            var userId = PanelSecurity.SelectedUserId;
            return GetPerRequest("my:" + userId, () => ES.Services.Packages.GetRawMyPackages(userId));
        }
    }
}
