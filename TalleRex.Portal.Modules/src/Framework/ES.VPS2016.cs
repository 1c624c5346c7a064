using TalleRex.EnterpriseServer.Client;

namespace TalleRex.Portal
{
    /// <summary>The proxy of the VPS 2016 screens and grids (the enterprise server's esVirtualizationServer service).</summary>
    public partial class ES
    {
        public esVirtualizationServer VPS2016 => Get<esVirtualizationServer>();
    }
}
