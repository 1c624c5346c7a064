using TalleRex.EnterpriseServer.Client;

namespace TalleRex.Portal
{
    /// <summary>The proxy of the web sites' grids (the enterprise server's esWebServers service).</summary>
    public partial class ES
    {
        public esWebServers WebServers => Get<esWebServers>();
    }
}
