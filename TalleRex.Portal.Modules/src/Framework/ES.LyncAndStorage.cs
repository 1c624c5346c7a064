using TalleRex.EnterpriseServer.Client;

namespace TalleRex.Portal
{
    /// <summary>The proxies of the Lync / Skype for Business and cloud folder (enterprise storage) modules.</summary>
    public partial class ES
    {
        public esLync Lync => Get<esLync>();
        public esEnterpriseStorage EnterpriseStorage => Get<esEnterpriseStorage>();
    }
}
